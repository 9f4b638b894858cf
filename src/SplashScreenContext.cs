/*
 * Plays the intro movie full screen over black with hidden controls when playVideo is set, then
 * transitions to LandingScreen.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SplashScreenContext : ScreenContext
{
	public bool playVideo = true;
	
	public SplashScreenContext()
	{
	}
	
	public override void Start()
	{
		base.Start();
		
		if (playVideo)
			Handheld.PlayFullScreenMovie("intro_placeholder.mp4", Color.black, FullScreenMovieControlMode.Hidden);
		
		GameManager.Instance.TransitionScene("LandingScreen", true);
	}
}
