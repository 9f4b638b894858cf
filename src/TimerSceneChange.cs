/*
 * TimerDuration seconds after Start, asks GameManager to transition to SceneChangeTarget.
 * DestroyCurrentSceneOnLoad chooses between passing false as a second argument and calling the
 * one-argument overload.
 */
using UnityEngine;
using System.Collections;

public class TimerSceneChange : MonoBehaviour {

	public float TimerDuration;
	public string SceneChangeTarget = string.Empty;
	public bool DestroyCurrentSceneOnLoad = true;

	void Start () 
	{
		StartCoroutine(ChangeSceneAfterTime());
	}

	IEnumerator ChangeSceneAfterTime()
	{
		yield return new WaitForSeconds(TimerDuration);
			
		//Transition between scenes
		if (DestroyCurrentSceneOnLoad == true)
		{
			Singleton<GameManager>.Instance.TransitionScene(SceneChangeTarget, false);	
		}
		else
		{
			Singleton<GameManager>.Instance.TransitionScene(SceneChangeTarget);	
		}
	}
}
