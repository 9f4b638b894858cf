/*
 * Runs the landing screen. Start places and equips the shared inventory player model, subscribes
 * to online and scene-transition events, and shows either the play or the start-tutorial button.
 * Update averages frame time; on the 30th frame it reveals the panels through UpdateArtState and,
 * when the quality level is named Testing, picks a level and reloads the screen through
 * OnQualitySettingsChanged. Login and logout callbacks reload the current scene or refresh the
 * button art. The PlayerPrefs key dontUseDisplayGear switches the model from display gear to the
 * player's real gear after the first transition away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Achievement;
using TalviNia;
using Rules;
using Tutorial;
using SocialWrapper;

public class LandingScreenContext : ScreenContext
{
	public GameObject PlayButton;
	public GameObject StartTutorialButton;
	public GameObject OptionsButton;
	public GameObject FacebookButton;
    public GameObject GooglePlayButton;
	public GameObject GameCenterButton;
	public GameObject FacebookEnabled;
    public GameObject GooglePlayEnabled;
	public GameObject GameCenterEnabled;
	public GameObject SocialPanel;
	public GameObject GoRacePanel;
	public SettingsController SettingsPopupController;
	
	//Model(s) and Inventory
	public Transform m_playerPosition;
	/// <summary>
	/// Shared model taken from SessionData in Start; this screen only positions, equips and
	/// animates it.
	/// </summary>
	public GameObject m_inventoryPlayer;
	
	/// <summary>
	/// Set in Start when the active quality level's name is Testing; only then does the 30th frame
	/// choose a quality level.
	/// </summary>
	private bool testingPerformance;
	/// <summary>
	/// Running frame-time average in seconds, where each new frame counts for half of the result.
	/// </summary>
	private float averageTime;
	private int numFramerateSamples;
	/// <summary>
	/// Seconds left before the model is shown again; Update only counts it down while it is above
	/// zero.
	/// </summary>
	private float modelRefreshTimer;
	/// <summary>
	/// Makes InitSwrve run its body once per instance, even though several login callbacks call it.
	/// </summary>
	private bool _initSwrve;
	
	public LandingScreenContext() : base()
	{
	}
	
	/// <summary>
	/// Finds the first quality level whose name matches exactly and switches to it with
	/// applyExpensiveChanges false. If no name matches, or that level is already active, nothing
	/// changes.
	/// </summary>
	private void SetQualityByName(string name)
	{
		for (int i = 0; i < QualitySettings.names.Length; i++)
			if (QualitySettings.names[i] == name)
		{
			if (QualitySettings.GetQualityLevel() != i)
				QualitySettings.SetQualityLevel(i, false);
			break;
		}
	}
	
	/// <summary>
	/// Turns the averaged frame time into milliseconds and picks a level by name. For example, an
	/// average of 0.02 s is 20 ms, above the 18 ms limit, so Fastest is chosen; 0.015 s is 15 ms,
	/// so Beautiful. The result is saved under the Quality key before the screen reloads.
	/// </summary>
	private void SetupDefaultQualitySettings()
	{
		float avgFrameTimeMS = averageTime * 1000;
		string performanceString = String.Format("Average frame time is : {0:0.00} using quality setting: {1} ", avgFrameTimeMS, QualitySettings.GetQualityLevel());
		Debug.Log(performanceString);
		
		if (avgFrameTimeMS > 18)
			SetQualityByName("Fastest");
		else
			SetQualityByName("Beautiful");

		Debug.Log("Switching quality to: " + QualitySettings.GetQualityLevel());
		PlayerPrefs.SetInt("Quality", QualitySettings.GetQualityLevel());
		PlayerPrefs.Save();

		// Reloads the screen, so Start runs again and reads the new level's name; once Fastest or
		// Beautiful is active, testingPerformance comes out false and the test does not repeat.
		OnQualitySettingsChanged();
	}
	
	public override void Start()
	{
		// The out-of-date popup is raised before base.Start runs.
		CheckClientVersion();
		
		base.Start();
		
		// Indexes names with the current level, so whether the test runs depends only on that
		// level's name.
		testingPerformance = QualitySettings.names[QualitySettings.GetQualityLevel()].Equals("Testing");
		
		// Make sure transition wipe is enabled.
		GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>().TransitionsEnabled = true;

		// Hide the SocialPanel.
		SocialPanel.SetActive(false);
		// Both panels stay hidden until UpdateArtState turns them on, on the 30th frame or after a
		// social login or logout.
		GoRacePanel.SetActive(false);
		
		// Register for Facebook login attempts.
		BRADALINOnlineManager.BRADALINInstance.UserDataRetrieved += OnUserDataRetrieved;
		Singleton<OnlineManager>.Instance.loginSucceededEvent += OnOnlineLoginSucceeded;
		Singleton<OnlineManager>.Instance.socialNetworkLogin += OnSocialNetworkLogin;
		Singleton<OnlineManager>.Instance.socialNetworkLogout += OnSocialNetworkLogout;

		// Update the model
		m_inventoryPlayer = GameManager.Instance.SessionData.InventoryPlayerObject;
		m_inventoryPlayer.SetActive(true);
		// Moves the shared model onto this screen's marker, taking both its position and its
		// rotation.
		m_inventoryPlayer.transform.position = m_playerPosition.position;
		m_inventoryPlayer.transform.rotation = m_playerPosition.rotation;
		
		//since this is the first time that we are going into the Garage in a session, we don't have anything cached.  Pull the rewards out of the inventory
		List<string> gearList = null;
		// Without the key, this is the first landing of the install, so the model wears the
		// rewards of the displayGear loot rule; once transitionScreen has stored the key, it wears
		// the gear equipped in the saved inventory.
		if(PlayerPrefs.HasKey("dontUseDisplayGear")) {
			gearList = CommonInventoryManager.ExtractListOfEquippedGear(GameManager.Instance.SavedData.PersistentPlayerData.inventory);
		}
		else {
			gearList = Rules.RulesManager.instance.GetByName<Rules.Loot>("displayGear", true).rewards;
		}
		GameLogicFunctions.EquipPlayerObject(m_gameManager.SessionData.InventoryPlayerObject, gearList, true);
		// Clears every page flag and sets only LandingPage, so the animator plays the landing pose
		// whatever page the model came from; Update repeats the same set after a model refresh.
		m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("GlobalRaceResultsPage",false);
		m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("GlobalPreRacePage",false);
		m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("PreRacePage",false);
		m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("InventoryPage",false);
		m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("LandingPage",true);
		
		// Update our online settings
		Singleton<OnlineManager>.Instance.logState();
				
		// Hook up the callback functions.
		UIEventListener.Get(OptionsButton).onClick += OptionsButtonCallback;
		UIEventListener.Get(FacebookButton).onClick += FacebookLoginCallback;
        UIEventListener.Get(GooglePlayButton).onClick += GooglePlayButtonCallback;
		UIEventListener.Get(GameCenterButton).onClick += GameCenterButtonCallback;
		
		// Restarts the frame sampling, so the 30-frame check counts from this Start.
		numFramerateSamples = 0;
		averageTime = 0;
	
		// Show the Chartboost interstitial ad, if possible.
	    if (Singleton<GameManager>.Instance.lastSceneName == "campaign_screen")
		{
			// Shown only when the previous scene was campaign_screen.
			Singleton<ChartboostRoadhouseManager>.Instance.ShowInterstitial("Campaign_To_Landing", 1.0f);
		}
		
		// Both handlers remove themselves when they run, and OnQualitySettingsChanged removes them
		// before its own reload.
		GameManager.Instance.OnPreTransitionScene += preTransitionScreen;
		GameManager.Instance.OnTransitionScene += transitionScreen;
		SettingsPopupController.OnQualitySettingsChanged += OnQualitySettingsChanged;
		
		TutorialManager.Instance.StartTutorial();
		
         // start tutorial button
        bool mainTutorialCompleted =  (TutorialManager.Instance.BranchProgression.ContainsKey("mainTutorialBranch") &&
                                       TutorialManager.Instance.BranchProgression["mainTutorialBranch"] != 0);
        
        
        // Counts as completed when the main tutorial branch has a nonzero progression entry or the
        // TutorialComplete unlock is set. Exactly one of the two buttons is left active.
        bool tutorialCompleted = mainTutorialCompleted ||
                                 TutorialManager.Instance.IsUnlocked(UnlockType.TutorialComplete.ToString());
        
        if (!tutorialCompleted)
        {
            StartTutorialButton.SetActive(true);
            PlayButton.SetActive(false);
        }
        else
        {
            StartTutorialButton.SetActive(false);
            PlayButton.SetActive(true);
        }
		
		
		GameObject asset = Resources.Load("Online/MobileAppTrackingSettings", typeof(GameObject)) as GameObject;
		if(asset != null) {
			string uuid = PlayerPrefs.GetString("SwrveID", SystemInfo.deviceUniqueIdentifier);
			bool skipLevel0 = PlayerPrefs.HasKey("skipFirstLevel");
		}
	}
	
	/// <summary>
	/// Shows the client_out_of_date popup only when OnlineManager's m_clientVersion is strictly
	/// greater than DataObjectVersions.MasterLocalClientVersion; equal versions show nothing.
	/// </summary>
	private void CheckClientVersion()
	{
		// Display the out of date popup when the client version is out of date
		if (OnlineManager.Instance.m_clientVersion > DataObjectVersions.MasterLocalClientVersion)
			this.m_popupValidator.m_popupManager.GetPopupByName("client_out_of_date").SetActive(true);
	}
	
	private void preTransitionScreen()
	{
		// Report all achievements.
		Dictionary<string, AchievementInstance> instances = AchievementManager.Instance.AchievementInstances;
		// Reports progress for every achievement whose description is not marked invisible.
		foreach (AchievementInstance instance in instances.Values)
		{
			if (!instance.description.invisible) {
				OnlineManager.Instance.ReportAchievementProgress(instance);
			}
		}
	
		// The exit_scene event goes to the audio controller's RulesHandle and to this screen, and
		// both are skipped when no AudioController instance exists.
		if (AudioController.DoesInstanceExist())
		{
			AudioController.Instance.gameObject.GetComponent<RulesHandle>().FireEvent("exit_scene");
			FireScreenEvent("exit_scene");
		}

		
		// Clear the listener.
		GameManager.Instance.OnPreTransitionScene -= preTransitionScreen;
	}
	
	private void transitionScreen()
	{
		// On the first transition the model still wears display gear, so it is re-equipped with
		// the real inventory before the next scene uses it.
		if (!PlayerPrefs.HasKey ("dontUseDisplayGear")) {
			GameLogicFunctions.EquipPlayerObject(m_inventoryPlayer, CommonInventoryManager.ExtractListOfEquippedGear(GameManager.Instance.SavedData.PersistentPlayerData.inventory), true);
		}
		
		//now that we've gone through the landing screen and done all of the calculations.  We know what items to show.  Go ahead and cache them so we can use the cached value
		PlayerPrefs.SetInt("dontUseDisplayGear", 1);
		m_gameManager.OnTransitionScene -= transitionScreen;
	}
	
	public override void Update()
	{
		base.Update();
		
		// A zero average marks the first sample, which is taken as is; after that each frame is
		// averaged with the old value. For example, 0.020 then 0.016 gives (0.016 + 0.020) * 0.5 =
		// 0.018.
		if (averageTime != 0)
			averageTime = (Time.deltaTime + averageTime) * 0.5f;
		else
			averageTime = Time.deltaTime;
		
		numFramerateSamples++;
			
		// The counter keeps rising past 30, so this block runs once per screen start.
		if (numFramerateSamples == 30)
		{
			if (testingPerformance)
				SetupDefaultQualitySettings();
			
			UpdateArtState();
		}
		
		if (modelRefreshTimer > 0)
		{
			modelRefreshTimer -= Time.deltaTime;
			// When the countdown crosses zero, the model is shown again, the art is refreshed, and
			// the animator is reset to the landing page.
			if (modelRefreshTimer <= 0)
			{
				m_inventoryPlayer.SetActive(true);
				UpdateArtState();
				m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("GlobalRaceResultsPage",false);
				m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("GlobalPreRacePage",false);
				m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("PreRacePage",false);
				m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("InventoryPage",false);
				m_inventoryPlayer.GetComponent<AnimationController>().ForceInput<bool>("LandingPage",true);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the player model and reloads this screen through "garbage_collector_screen", which
	/// returns to "LandingScreen" afterwards. The transition handlers are removed first so
	/// achievements, exit events and the gear swap are not run for this reload.
	/// </summary>
	private void OnQualitySettingsChanged()
	{
		m_gameManager.OnPreTransitionScene -= preTransitionScreen;
		m_gameManager.OnPreTransitionScene -= transitionSceneEvent_OnPreTransitionScene;
		m_gameManager.OnTransitionScene -= transitionScreen;
		
		//We need to rebuild the model
		m_gameManager.SessionData.CreateInventoryPlayer();
		GameLogicFunctions.EquipPlayerObjectFromWargearManager(m_gameManager.SessionData.InventoryPlayerObject, true);
		//By passing the LandingScreen name we're going to go through this loop again
		GameManager.Instance.SessionData.garbageCollectorSceneSetup.sceneName = "LandingScreen";
		Application.LoadLevel("garbage_collector_screen");
	}
	
	/// <summary>
	/// Unsubscribes the online events that Start added, only when OnlineManager still exists.
	/// </summary>
	public void OnDestroy()
	{
		if (OnlineManager.Exists)
			BRADALINOnlineManager.BRADALINInstance.UserDataRetrieved -= OnUserDataRetrieved;
		
		if (OnlineManager.Exists)
		{
			OnlineManager.Instance.loginSucceededEvent -= OnOnlineLoginSucceeded;
			OnlineManager.Instance.socialNetworkLogin -= OnSocialNetworkLogin;
			OnlineManager.Instance.socialNetworkLogout -= OnSocialNetworkLogout;
		}
	}
	
	/// <summary>
	/// Reveals the panels and the options and social buttons. Each Enabled object follows whether
	/// OnlineManager reports that network as connected.
	/// </summary>
	public void UpdateArtState()
	{
		//see if the server communication has kicked in yet and sync
		Singleton<OnlineManager>.Instance.logState();
		
		SocialPanel.SetActive(true);
		GoRacePanel.SetActive(true);

        OptionsButton.SetActive(true);
        FacebookButton.SetActive(true);
        GooglePlayButton.SetActive(false);
        GameCenterButton.SetActive(false);

        FacebookEnabled.SetActive(Singleton<OnlineManager>.Instance.SocialNetworkConnected("f"));
        GooglePlayButton.SetActive(true);
        GooglePlayEnabled.SetActive(Singleton<OnlineManager>.Instance.SocialNetworkConnected("o"));
	}
	
	/// <summary>
	/// Hides only the four buttons; the panels keep their state.
	/// </summary>
	public void HideArt()
	{
		OptionsButton.SetActive(false);
		FacebookButton.SetActive(false);
        GooglePlayButton.SetActive(false);
		GameCenterButton.SetActive(false);
	}
	
	/// <summary>
	/// Runs from TransitionScreen before the base transition: it hides the buttons, then runs
	/// InitSwrve.
	/// </summary>
	public void LocalLoginCallback()
	{
	HideArt();
	
	InitSwrve();
	}
	
	public void InitSwrve()
	{
		if(_initSwrve)
		{
			return;
		}
		
		_initSwrve = true;
		
	    // The stored identifier falls back to the device's unique identifier when no SwrveID
	    // preference exists.
	    string uuid = PlayerPrefs.GetString("SwrveID", SystemInfo.deviceUniqueIdentifier);
		//Check if we're truly on line
		if(OnlineManager.Instance.ServerConnected())
		{
			ReadyToLoad(null, 0);
			
			// The server's SwrveID replaces the local one only if it is a non-empty string that
			// differs from it; a value of another type becomes null through the as cast and is
			// ignored.
			if(OnlineManager.Instance.mUserRawData != null && 
				OnlineManager.Instance.mUserRawData.ContainsKey("SwrveID"))
			{
				string swrveId = OnlineManager.Instance.mUserRawData["SwrveID"] as string;
				if(swrveId != null && swrveId.Length > 0 && uuid != swrveId)
				{
					uuid = swrveId;
					PlayerPrefs.SetString("SwrveID", uuid);
					PlayerPrefs.Save();
				}
			}
		}
		else
		{
			// Without a server connection, OnlineManager is switched to offline before loading
			// goes on.
			OnlineManager.Instance.Offline();
			ReadyToLoad(null, 0);
		}
	}
	
	public void OptionsButtonCallback(GameObject go)
	{
	}
	
	public void FacebookLoginCallback(GameObject go)
	{
		// Display the Facebook login screen (or do nothing if we're already online).
		if (!Singleton<OnlineManager>.Instance.SocialNetworkConnected("f"))
		{
			PlayerPrefs.SetInt("Logout",0);
			Singleton<OnlineManager>.Instance.Login("f:");
		}
	}
	
	#region PLATFORM_BUTTON_CALLERS
	
	/// <summary>
	/// A click logs in when the network is not connected, and opens the achievements UI when it is.
	/// </summary>
	public void GooglePlayButtonCallback(GameObject go)
	{
        if (!Singleton<OnlineManager>.Instance.SocialNetworkConnected("o"))
        {
            Singleton<OnlineManager>.Instance.Login("o:");
        }
        else
        {
            Singleton<OnlineManager>.Instance.ShowAchievementsUI("o:");
        }
	}
	
	/// <summary>
	/// Behaves like the Google Play button, and also clears the Logout preference before login and
	/// marks all unlocked achievements as viewed after showing them.
	/// </summary>
	public void GameCenterButtonCallback(GameObject go)
	{
        if (!Singleton<OnlineManager>.Instance.SocialNetworkConnected("G"))
        {
            PlayerPrefs.SetInt("Logout", 0);
            Singleton<OnlineManager>.Instance.Login("G:");
        }
        else
        {
            Singleton<OnlineManager>.Instance.ShowAchievementsUI("G:");
            Singleton<AchievementManager>.Instance.MarkAllUnlockedAchievementsViewed();
        }
	}
	
	#endregion PLATFORM_BUTTON_CALLERS
	
	// Loads the Landing Screen.
	private void OnUserDataRetrieved(ISocialNetwork network)
	{
		GameManager.Instance.TransitionScene(Application.loadedLevelName);
	}
	
	/// <summary>
	/// Reloads the current scene, then runs InitSwrve, whose flag keeps it from syncing twice.
	/// </summary>
	private void OnOnlineLoginSucceeded(object response, int error)
	{
		GameManager.Instance.TransitionScene(Application.loadedLevelName);
		
		InitSwrve();
	}
	
	/// <summary>
	/// InitSwrve runs only after a successful login while OnlineManager reports ONLINE.
	/// </summary>
	private void OnSocialNetworkLogin(string identifier, bool success)
	{
		GameManager.Instance.TransitionScene(Application.loadedLevelName);
		
		UpdateArtState();
		
		// set up swrve when server connection is made
		if(success && Singleton<OnlineManager>.Instance.State == OnlineState.ONLINE)
		{
			InitSwrve();
		}
	}
	
	/// <summary>
	/// Reloads the scene only when the logout left OnlineManager offline; otherwise only the
	/// buttons and connection indicators are refreshed.
	/// </summary>
	private void OnSocialNetworkLogout(string identifier, bool success)
	{
		// switch to offline
		if(Singleton<OnlineManager>.Instance.State == OnlineState.OFFLINE)
			GameManager.Instance.TransitionScene(Application.loadedLevelName);
		else
			UpdateArtState();
	}
	
	// Opens the options screen.
	private void OpenOptions()
	{
		// Looks up the frontEndOptions popup rule by name and executes it.
		Rules.Popup optionsPopup = RulesManager.Instance().GetByName<Rules.Popup>("frontEndOptions", true);
		optionsPopup.Execute();
	}
	
	private void StartTutorial()
	{
		TutorialManager.Instance.SendEvent("tutorial_start");
	}
	
	// Handles the transition calls.
	public override void TransitionScreen(GameObject source)
	{
		LocalLoginCallback();
		base.TransitionScreen(source);
	}
		
	//
	// Asynchronous load support.
	//
	
	#region ASYNCHRONOUS_LOAD_SUPPORT
	
	private void ReadyToLoad(object response, int error)
	{
	}
	#endregion ASYNCHRONOUS_LOAD_SUPPORT
}
