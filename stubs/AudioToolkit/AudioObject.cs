// Stands in for ClockStone Audio Toolkit AudioObject: one sound being played; a blank placeholder ends on its first frame.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	public delegate void AudioEventDelegate(AudioObject audioObject);

	public AudioEventDelegate completelyPlayedDelegate;
	public string audioID;

	bool m_stopped;

	void Update()
	{
		if (m_stopped)
		{
			return;
		}
		if (completelyPlayedDelegate != null)
		{
			completelyPlayedDelegate(this);
		}
		Stop();
	}

	public void Stop()
	{
		if (m_stopped)
		{
			return;
		}
		m_stopped = true;
		if (AudioController.DoesInstanceExist())
		{
			AudioController.Instance.Remove(this);
		}
		Destroy(gameObject);
	}
}
