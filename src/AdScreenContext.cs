/*
 * Runs a video ad screen. Start reads the session's ad setup; if a video is requested, it
 * subscribes to the ad helper's start, finish and fail events. Update counts down m_incomingAdETA
 * and then plays the ad once. A finished ad, a failed ad or no requested ad all lead to
 * GoToNextScene, which unsubscribes, clears the session's play flag and moves to the inventory
 * screen.
 */
using UnityEngine;
using GARLETOR;

public class AdScreenContext : ScreenContext
{
	public float 	m_incomingAdETA = 1.0f;
	bool 			m_adEnabled = false;
	bool			m_playedAd = false;
	
	public override void Start()
	{
		base.Start();
		
		bool isEnabled = false;
		
		isEnabled = m_gameManager.SessionData.adScreenSetup.playVideo;
				
		m_adEnabled = isEnabled;
		if(m_adEnabled == true)
		{
			AdColonyHelper.Instance.OnAdStarted += new AdColonyHelper.AdColonyEvent(OnAdStart);
			AdColonyHelper.Instance.OnAdFinished += new AdColonyHelper.AdColonyEvent(OnAdFinished);
			AdColonyHelper.Instance.OnAdFailed += new AdColonyHelper.AdColonyFailEvent(OnAdFailed);
		}
		else
		{
			GoToNextScene();
		}
	}

	void Update()
	{
		if(!m_playedAd && m_adEnabled) 
		{
			// The default of 1.0 plays the ad on the first frame after one second of accumulated
			// frame time.
			m_incomingAdETA -= Time.deltaTime;
			if(m_incomingAdETA <= 0f) PlayAD();
		}
	}
	
	public void PlayAD()
	{
		// This is set before the play request so that Update cannot start a second ad while this
		// one runs.
		m_playedAd = true;
		AdColonyHelper.Instance.PlayVideoAd( m_gameManager.SessionData.adScreenSetup.zoneKey );
	}

	void OnAdStart()
	{
		FireScreenEvent("ad_start");
	}
	
	void OnAdFinished()
	{
		FireScreenEvent("ad_finished");
		GoToNextScene();
	}
	
	void OnAdFailed(AdColonyHelper.AdFailEvent fail)
	{
		Debug.Log ("OnAdFailed " + fail);
		GoToNextScene();
	}
	
	void GoToNextScene()
	{
		//unregister for AdColony delegates
		AdColonyHelper.Instance.OnAdStarted -= new AdColonyHelper.AdColonyEvent(OnAdStart);
		AdColonyHelper.Instance.OnAdFinished -= new AdColonyHelper.AdColonyEvent(OnAdFinished);
		AdColonyHelper.Instance.OnAdFailed -= new AdColonyHelper.AdColonyFailEvent(OnAdFailed);
		
		// Session flags that Ad has played
		m_gameManager.SessionData.adScreenSetup.playVideo = false;
		// Because playVideo was cleared just above, a later visit to this screen skips the ad and
		// moves straight on.
		m_gameManager.TransitionScene( "inventory_screen", false );
	}
}
