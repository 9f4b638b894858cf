// Stands in for ClockStone Audio Toolkit: AudioController logs what would sound and tracks what is playing.
using System.Collections.Generic;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	static T s_instance;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = (T)FindObjectOfType(typeof(T));
			}
			return s_instance;
		}
	}

	public static bool DoesInstanceExist()
	{
		return Instance != null;
	}
}

public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
	Dictionary<string, AudioCategory> m_categories;
	List<AudioObject> m_playing = new List<AudioObject>();
	string[] m_playlist = new string[0];
	string m_music;

	public AudioCategory _GetCategory(string name)
	{
		if (m_categories == null)
		{
			m_categories = new Dictionary<string, AudioCategory>();
			// This stub knows only these three categories, built on first use at full volume, and
			// gives null for any other name; ClockStone's AudioController looks the name up among
			// the categories configured on it.
			foreach (string category in new string[] { "Music", "Ski", "Environment" })
			{
				AudioCategory ac = new AudioCategory();
				ac.Name = category;
				m_categories.Add(category, ac);
			}
		}
		AudioCategory result;
		m_categories.TryGetValue(name, out result);
		return result;
	}

	// The sounds are blank placeholders, so every name is a sound.
	public static bool IsValidAudioID(string audioID)
	{
		return !string.IsNullOrEmpty(audioID);
	}

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, Vector3.zero, null);
	}

	public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj)
	{
		if (!DoesInstanceExist())
		{
			return null;
		}
		Debug.Log("Audio: play " + audioID);
		GameObject go = new GameObject("AudioObject " + audioID);
		go.transform.position = worldPosition;
		if (parentObj != null)
		{
			go.transform.parent = parentObj;
		}
		AudioObject audioObject = go.AddComponent<AudioObject>();
		audioObject.audioID = audioID;
		Instance.m_playing.Add(audioObject);
		return audioObject;
	}

	public static bool IsPlaying(string audioID)
	{
		if (!DoesInstanceExist())
		{
			return false;
		}
		Instance.m_playing.RemoveAll(delegate(AudioObject a) { return a == null; });
		return Instance.m_music == audioID || Instance.m_playing.Exists(delegate(AudioObject a) { return a.audioID == audioID; });
	}

	public static void Stop(string audioID)
	{
		if (!DoesInstanceExist())
		{
			return;
		}
		foreach (AudioObject a in Instance.m_playing.ToArray())
		{
			if (a != null && a.audioID == audioID)
			{
				a.Stop();
			}
		}
		if (Instance.m_music == audioID)
		{
			StopMusic();
		}
	}

	public static void SetMusicPlaylist(string[] playlist)
	{
		if (DoesInstanceExist())
		{
			Instance.m_playlist = (string[])playlist.Clone();
		}
	}

	// The playlist's first track loops until the music is stopped.
	public static void PlayMusicPlaylist()
	{
		if (DoesInstanceExist() && Instance.m_playlist.Length > 0)
		{
			Instance.m_music = Instance.m_playlist[0];
			Debug.Log("Audio: music " + Instance.m_music + " at volume " + Instance._GetCategory("Music").Volume);
		}
	}

	public static void StopMusic()
	{
		if (DoesInstanceExist() && Instance.m_music != null)
		{
			Debug.Log("Audio: music " + Instance.m_music + " stopped");
			Instance.m_music = null;
		}
	}

	internal void Remove(AudioObject audioObject)
	{
		m_playing.Remove(audioObject);
	}
}
