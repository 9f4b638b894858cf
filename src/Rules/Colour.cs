using UnityEngine;

namespace Rules
{
	/// <summary>
	/// A colour written in the rules data, 0 to 1 a channel.
	/// </summary>
	public class Colour
	{
		public float r;
		public float g;
		public float b;
		public float a = 1.0f;

		public Color unityColour
		{
			get { return new Color(r, g, b, a); }
		}
	}
}
