using UnityEngine;

/// <summary>
/// A countdown: shows each of its strings for a second on the HUD, then fires "timer_complete"
/// on the object to notify (with the main player as the event's source) and removes itself.
/// </summary>
public class OnScreenTimer : MonoBehaviour
{
	public float m_secondsPerString = 1.0f;

	private string[] m_timerStrings = new string[0];
	private GameObject m_objectToNotify;
	private float m_time = 0f;
	private int m_shownIndex = -1;

	public void SetTimerStrings(string[] timerStrings)
	{
		m_timerStrings = timerStrings;
	}

	public void SetObjectToNotifyOnTimerCompletion(GameObject objectToNotify)
	{
		m_objectToNotify = objectToNotify;
	}

	void Update()
	{
		int index = (int)(m_time / m_secondsPerString);
		if (index >= m_timerStrings.Length)
		{
			if (m_objectToNotify != null)
			{
				GameObject source = Singleton<LevelManager>.Exists ? Singleton<LevelManager>.Instance.MainPlayer : m_objectToNotify;
				m_objectToNotify.GetComponent<RulesHandle>().FireEvent(GameConst.EventNames.TIMER_COMPLETE, source, m_objectToNotify);
			}
			Destroy(this);
			return;
		}

		if (index != m_shownIndex)
		{
			m_shownIndex = index;
			if (PlayerHUD.instance != null)
			{
				PlayerHUD.instance.SetAlertMessage(m_timerStrings[index]);
			}
		}
		m_time += Time.deltaTime;
	}
}
