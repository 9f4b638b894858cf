using UnityEngine;
using System.Collections;

public class splashTransition : MonoBehaviour {
	
	public float TimerDuration; // Duration for timer to run
	public string SceneChangeTarget = string.Empty; // Name of scene to load when timer expires

	void Start () {
		// Start timer
		StartCoroutine(ChangeSceneAfterTime());	
	}
	
	private IEnumerator ChangeSceneAfterTime()
	{
		
		// WaitForSeconds counts scaled time, so a time scale of 0 holds the splash.
		yield return new WaitForSeconds(TimerDuration);
		
		Application.LoadLevel(SceneChangeTarget);
	}
}
