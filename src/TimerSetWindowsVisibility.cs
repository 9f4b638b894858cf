/*
 * Looks up window objects by name once in Start. TimerDuration seconds later it deactivates the
 * hidden list and then activates the visible list through NGUITools.SetActive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimerSetWindowsVisibility : MonoBehaviour {

	public List<string> HiddenWindows;
	public List<string> VisibleWindows;
	
	public float TimerDuration;
	
	private List<GameObject> go_Hidden;
	private List<GameObject> go_Visible;


	public void Start () 
	{
		go_Hidden = new List<GameObject>();
		go_Visible = new List<GameObject>();
		if (HiddenWindows != null && HiddenWindows.Count > 0)
		{
			foreach(string windowName in HiddenWindows)
			{
				// GameObject.Find returns only active objects, so a window that is inactive at
				// Start is silently left out.
				GameObject go = GameObject.Find(windowName);
				if (go != null)
				{
					go_Hidden.Add(go);
				}
			}
		}
		
		if (VisibleWindows != null && VisibleWindows.Count > 0)
		{
			foreach(string windowName in VisibleWindows)
			{
				GameObject go = GameObject.Find(windowName);
				if (go != null)
				{
					go_Visible.Add(go);
				}
			}
		}
				
		StartCoroutine(SetVisibilityAfterTime());
	}

	IEnumerator SetVisibilityAfterTime()
	{
		yield return new WaitForSeconds(TimerDuration);

		if (go_Hidden != null && go_Hidden.Count > 0)
		{
			foreach (GameObject go_Target in go_Hidden)
			{
				if (go_Target != null) 
				{
					NGUITools.SetActive(go_Target, false);
				}
			}
		}
		
		// Runs after the hiding pass, so an object named in both lists ends up visible.
		if (go_Visible != null && go_Visible.Count > 0)
		{
			foreach (GameObject go_Target in go_Visible)
			{
				if (go_Target != null) 
				{
					NGUITools.SetActive(go_Target, true);
				}
			}
		}
	}
}
