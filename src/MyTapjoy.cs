/*
 * Keeps one persistent Tapjoy connection for the running platform and reports named game actions
 * to it. Awake hooks the connect callbacks before Start picks the iOS or Android entry from
 * tapjoySettings, builds its name-to-ID table and requests the connection. Success sets the
 * connected flag, and ActionComplete forwards actions only once that flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyTapjoy : Singleton<MyTapjoy>
{

	#region tapjoySettings
	[System.Serializable]
	public class TapjoySetting
	{
		public enum SettingsContext
		{
			IOS = 0,
			ANDROID = 1
		}
		
		public SettingsContext platform;
		public string appID = string.Empty;
		public string secretKey = string.Empty;
		
		//overview of all the action IDs that will be accessible to the game
		public ActionID[] actionIDs = new ActionID[] {};
		/// <summary>
		/// Filled at runtime in Start from actionIDs rather than in the Inspector, so each key maps
		/// to its ID.
		/// </summary>
		[HideInInspector]
		public Dictionary<string, string> actionIDsByName = new Dictionary<string, string>();
		
		[System.Serializable]
		public class ActionID{
			public string key;
			public string ID;
		}
		
	}
	#endregion
	
	#region tapjoySettings
	private TapjoySetting currentSettings;
	private bool connected;
	#endregion
	
	#region Instance Variables
	public TapjoySetting[] tapjoySettings = new TapjoySetting[]{};
	
	#endregion
	
	void Start() {
		// Every platform other than iPhone, the editor included, looks for the ANDROID entry.
		TapjoySetting.SettingsContext wantedPlatform = Application.platform == RuntimePlatform.IPhonePlayer ? TapjoySetting.SettingsContext.IOS : TapjoySetting.SettingsContext.ANDROID;
		foreach(TapjoySetting setting in tapjoySettings)
		{
			// The entry for the running platform is chosen (ANDROID outside iOS); the first match
			// wins and later entries for the same platform are ignored.
			if(setting.platform == wantedPlatform)
			{
				currentSettings = setting;
				break;
			}
		}
		
		// With no entry for the running platform the plugin is never connected, so connected stays false and
		// ActionComplete reports nothing.
		if(currentSettings == null)
		{
			Debug.LogError("Was not able to configure TapJoy properly");
			return;
		}
		
		for(int i=0, total = currentSettings.actionIDs.Length; i < total; i++)
		{
			// Dictionary.Add throws on a repeated key, which would stop Start before any connect
			// request.
			currentSettings.actionIDsByName.Add(currentSettings.actionIDs[i].key, currentSettings.actionIDs[i].ID);
		}

		if (Application.platform == RuntimePlatform.Android)
			AndroidJNI.AttachCurrentThread ();
		
		TapjoyPlugin.EnableLogging(true);
		// This object's name is what gets registered, so renaming the object changes the handler
		// name passed.
		TapjoyPlugin.SetCallbackHandler(gameObject.name);
		
		// On any other platform, such as the editor, no connect is requested and connected stays
		// false.
		if (Application.platform == RuntimePlatform.Android) {
			Debug.Log("Tapjoy: RequestTapjoyConnect");
			TapjoyPlugin.RequestTapjoyConnect (currentSettings.appID, currentSettings.secretKey);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Debug.Log("Tapjoy: RequestTapjoyConnect");
			Dictionary<string,string> connectFlags = new Dictionary<string, string>();
			connectFlags.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");
			TapjoyPlugin.RequestTapjoyConnect (currentSettings.appID, currentSettings.secretKey, connectFlags);
		}
	}
	
	void Awake()
	{
		// Awake runs before Start, so both handlers are attached before the connect request can
		// answer.
		m_instance = this;
		DontDestroyOnLoad(gameObject);
		Debug.Log("Tapjoy: Awaking and adding Tapjoy Events");
		//connect
		TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
		
	}
	
	void OnDestroy()
	{
		Debug.Log("Tapjoy: Disabling and removing Tapjoy Events");
		TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;
	}
	
	//connect
	public void HandleTapjoyConnectSuccess() {
		// This is the only place connected is set, and nothing clears it later.
		connected = true;
		Debug.Log("Tapjoy: HandleTapjoyConnectSuccess");
	}
	
	public void HandleTapjoyConnectFailed() {
		Debug.Log("Tapjoy: HandleTapjoyConnectFailed");
	}
	
	/// <summary>
	/// With actionIDs [{key "win", ID "a1"}], ActionComplete("win") sends "a1"; before connect
	/// success it does nothing.
	/// </summary>
	public void ActionComplete(string actionName)
	{
		if(connected && currentSettings != null)
		{
			if(!currentSettings.actionIDsByName.ContainsKey(actionName))
			{
				Debug.LogError("There was no value for or key for : "  + actionName);
			}
			else
			{
				TapjoyPlugin.ActionComplete(currentSettings.actionIDsByName[actionName]);
			}
		}
		
	}
}
