/*
 * Starts a login through the shared online manager when this object is clicked, then, depending on
 * whether the manager raises its success or failure event, hides this object's parent and shows
 * the matching window. The two windows are looked up by name once, in Start, which also wires the
 * click handler and both manager events, so nothing responds until Start has run. An empty name,
 * or a name no object matches, leaves that window null, and that login outcome then changes
 * nothing on screen.
 */
using UnityEngine;

public class ButtonFacebookLogin : MonoBehaviour {
	
	public string OnLoginSuccessWindow;
	public string OnLoginFailedWindow;
	
	private GameObject go_OnLoginSuccessWindow;
	private GameObject go_OnLoginFailedWindow;
	
	void Start(){
		if (!string.IsNullOrEmpty(OnLoginSuccessWindow))
		{
			GameObject goTo = GameObject.Find(OnLoginSuccessWindow);
			
			if (goTo != null)
			{
				go_OnLoginSuccessWindow = goTo;
			}
			else
			{
				Debug.Log("Failed to find GameObject '"+OnLoginSuccessWindow+"'");
			}
		}
		if (!string.IsNullOrEmpty(OnLoginFailedWindow))
		{
			GameObject goTo = GameObject.Find(OnLoginFailedWindow);
			
			if (goTo != null)
			{
				go_OnLoginFailedWindow = goTo;
			}
			else
			{
				Debug.Log("Failed to find GameObject '"+OnLoginFailedWindow+"'");
			}
		}
		
		// The listener is added to this object, so the click passes this object to ButtonPress.
		UIEventListener.Get(this.gameObject).onClick += ButtonPress;
		
		Singleton<OnlineManager>.Instance.loginSucceededEvent  	+= new WWWCallHelper.CallResponse(loginSucceededEvent);
		Singleton<OnlineManager>.Instance.loginFailedEvent 			+= new System.Action<string>(loginFailedEvent);
		
	}
	
	
	public void ButtonPress(GameObject go){
		
		// The "Logout" preference is cleared to 0 before each login attempt.
		PlayerPrefs.SetInt("Logout",0);
		Singleton<OnlineManager>.Instance.Login("f:");
		
	}
	
	
	private void loginSucceededEvent(object r, int error){
		
		// With no success window resolved, the parent stays visible.
		if (go_OnLoginSuccessWindow != null)
		{
			GameObject goParent = this.gameObject.transform.parent.gameObject;
			if (goParent != null)
			{
				NGUITools.SetActive(goParent, false);
			}

					NGUITools.SetActive(go_OnLoginSuccessWindow, true);
		}
		
	}
	
	private void loginFailedEvent(string error){
		
		if (go_OnLoginFailedWindow != null)
		{
			GameObject goParent = this.gameObject.transform.parent.gameObject;
			if (goParent != null)
			{
				NGUITools.SetActive(goParent, false);
			}

			NGUITools.SetActive(go_OnLoginFailedWindow, true);
		}
		
	}
}
