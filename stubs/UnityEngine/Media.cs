// Stands in for Unity's UnityEngine (Unity 4 API): animation, particles, sound and movies. Nothing plays.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationClip clip = new AnimationClip();

		public bool Play() { return false; }
		public bool Play(string animation) { return false; }
		public bool IsPlaying(string name) { return false; }
		public void Rewind() { }
	}

	public sealed class AnimationClip : Object
	{
		/// <summary>
		/// Every clip reports one second here, unlike Unity, which gives the clip's real length.
		/// </summary>
		public float length = 1f;
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Clear(bool withChildren) { }
	}

	public sealed class AudioLowPassFilter : Behaviour
	{
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("PlayFullScreenMovie: " + path);
			return true;
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3,
	}
}
