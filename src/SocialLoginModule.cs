using System;
using TalviNia;
using UnityEngine;
using SocialWrapper;

//! ModuleContext for the social network login popup window
public class SocialLoginModule : ModuleContext
{
	public event Action<string> OnAttemptSignIn = delegate {};
	
    public const string FACEBOOK_BUTTON = "FACEBOOK_BUTTON";
    public const string GOOGLEPLAY_BUTTON = "GOOGLEPLAY_BUTTON";
    public const string GAMECENTER_BUTTON = "GAMECENTER_BUTTON";
	
	// identifiers of the social services
	private const string FACEBOOK_SERVICE = "f";
	private const string GOOGLEPLAY_SERVICE = "o";
	
	public Popup m_popupComponent;
	
	/// <summary>
	/// Subscribes to login and logout events here; OnDestroy must unsubscribe with matching
	/// delegates.
	/// </summary>
	public void Start()
	{
		// Callbacks to OnlineManager events
		Singleton<OnlineManager>.Instance.loginSucceededEvent += 
			new WWWCallHelper.CallResponse(OnOnlineLoginSucceeded);
		Singleton<OnlineManager>.Instance.socialNetworkLogin += 
			new Action<string, bool>(OnSocialNetworkLogin);
		Singleton<OnlineManager>.Instance.socialNetworkLogout += 
			new Action<string, bool>(OnSocialNetworkLogout);
		
		// Callbacks for the login buttons
		UIEventListener.Get(GetElement(FACEBOOK_BUTTON)).onClick += FacebookLoginCallback;
		UIEventListener.Get(GetElement(GOOGLEPLAY_BUTTON)).onClick += GooglePlayButtonCallback;
		UIEventListener.Get(GetElement(GAMECENTER_BUTTON)).onClick += GameCenterButtonCallback;
		 
		UpdateDisplay();
	}

	public override void OnDestroy()
	{
		// Delegates built from the same target and method compare equal, so these new instances
		// remove the handlers added in Start.
		Singleton<OnlineManager>.Instance.loginSucceededEvent -= 
			new WWWCallHelper.CallResponse(OnOnlineLoginSucceeded);
		Singleton<OnlineManager>.Instance.socialNetworkLogin -= 
			new Action<string, bool>(OnSocialNetworkLogin);
		Singleton<OnlineManager>.Instance.socialNetworkLogout -= 
			new Action<string, bool>(OnSocialNetworkLogout);
		base.OnDestroy();
	}

	//! Updates the display of the enabled/disabled login buttons
	public void UpdateDisplay()
	{
		SetElementActive(FACEBOOK_BUTTON, true);
		SetButtonEnabled(FACEBOOK_BUTTON, Singleton<OnlineManager>.Instance.SocialNetworkConnected(FACEBOOK_SERVICE));
		
		SetElementActive(GAMECENTER_BUTTON, false);
		SetElementActive(GOOGLEPLAY_BUTTON, false);
		
		SetElementActive(GOOGLEPLAY_BUTTON, true);
		SetButtonEnabled(GOOGLEPLAY_BUTTON, Singleton<OnlineManager>.Instance.SocialNetworkConnected(GOOGLEPLAY_SERVICE));
	}
	
	//! Called when user clicks FacebookButton
	public void FacebookLoginCallback(GameObject go)
	{
		if(!Singleton<OnlineManager>.Instance.SocialNetworkConnected(FACEBOOK_SERVICE))
		{
			OnAttemptSignIn(FACEBOOK_SERVICE);
			// Login takes the service identifier followed by a colon.
			Singleton<OnlineManager>.Instance.Login(FACEBOOK_SERVICE+":");
		}
	}
	
	//! Called when user clicks GooglePlayButton
	public void GooglePlayButtonCallback(GameObject go)
	{
		if(!Singleton<OnlineManager>.Instance.SocialNetworkConnected(GOOGLEPLAY_SERVICE))
		{
			OnAttemptSignIn(GOOGLEPLAY_SERVICE);
			Singleton<OnlineManager>.Instance.Login(GOOGLEPLAY_SERVICE+":");
		}
	}
	
	//! Called when user clicks GameCenterButton
	public void GameCenterButtonCallback(GameObject go)
	{
	}
	
	//! Callback from the OnlineManager
	private void OnOnlineLoginSucceeded(System.Object response, int error)
	{
		UpdateDisplay();
		
		// close the login popup after login is made
		if(m_popupComponent != null)
		{
			m_popupComponent.ClosePopupNow();
		}
	}
	
	//! Callback from the OnlineManager
	private void OnSocialNetworkLogin(string identifier, bool success)
	{	
		UpdateDisplay();

		// close the login popup after login is made
		if(m_popupComponent != null)
		{
			m_popupComponent.ClosePopupNow();
		}	
	}
	
	//! Callback from the OnlineManager
	private void OnSocialNetworkLogout(string identifier, bool success)
	{
		UpdateDisplay();
	}
	
	//! hides/shows the check_mark icon in a login button
	public void SetButtonEnabled(string ID, bool enabled)
	{
		ModuleContext module = GetModuleContext(ID);
		module.SetElementActive("CHECK_MARK", enabled);
	}
}
