/*
 * Hides the loading icon once a fifteen-second countdown, run each frame in Update, runs out.
 * StartTiming restarts the countdown, and Reset hides the icon and stops it.
 */
using UnityEngine;

public class InstantBuyTimeoutHandler : Singleton<InstantBuyTimeoutHandler> 
{
	private const float kMaxWaitTime = 15.0f;
	
	public void StartTiming()
	{
		m_waitTimeout = InstantBuyTimeoutHandler.kMaxWaitTime;
	}
	
	public void Reset()
	{
		HideLoadingIcon();
	}

	void Update()
	{	
		if (m_waitTimeout > 0.0f)
		{
			m_waitTimeout -= Time.deltaTime;
			
			if (m_waitTimeout <= 0.0f)
			{
				m_waitTimeout = 0.0f;
				HideLoadingIcon();
			}
		}
	}
	
	void HideLoadingIcon()
	{
		LoadingIcon.Hide();
		m_waitTimeout = 0;
	}
	
	float m_waitTimeout;
}
