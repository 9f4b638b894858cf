/*
 * Runs the campaign map screen. Awake indexes the unlockable objects and turns saved level ratings
 * into mission completion. It then initializes the CampaignManager singleton with that progress
 * and places the player and friend avatars. Start wires rules events, restores the camera scroll,
 * requests friend challenges and checks new gear, medal gates and achievements. As a
 * CampaignCallbacks subclass it gets node registration and mission selection from CampaignManager,
 * writing the chosen mission into SessionData before loading the pre-race scene. Update drives the
 * global challenge timer, reward event and data re-requests, and ChallengeDataReceived closes each
 * request cycle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using TalviNia;
using Achievement;
using Rules;
using Utilities;
using Roadhouse.JSON;

using Tutorial;
using SocialWrapper;

public class CampaignScreenContext : CampaignCallbacks {

    // Medal naming convention
    public enum MedalMissions
    {
        Bronze=0,
        Silver,
        Gold,
        /// <summary>
        /// Num is the medal count (3), not a medal.
        /// </summary>
        Num
    }
    /// <summary>
    /// After this many re-requests, ChallengeDataReceived ends the retry loop even if the challenge
    /// ID has not changed.
    /// </summary>
    private const int maxChallengeDataRequests = 3;

    /// <summary>
    /// Awake overwrites this with SessionData.selectedCampaign; if the result is empty, Awake stops
    /// before any campaign is loaded.
    /// </summary>
    [SerializeField] private string campaignName = string.Empty;
	public string CampaignName{
		get { return campaignName; }
	}
	
    public GameObject skier;
	public Transform startPointer;
	public UILabel newChallengeLabel;
	public ModuleContext challengeModule;
    public UIPanel m_avatarPanel = null;
    public GameObject m_avatarClusterPrefab = null;

    private GameManager gameManager;
    public CampaignScrollHelper ScrollHelper;
	public GameObject newGearIndicator;
	public ModuleContext m_achievementsButton;

	public ScreenContext.PopupValidator m_popupValidator;

	protected RulesHandle m_rulesHandle;
    
    /// <summary>
    /// Starts as an empty MissionDesc so CurrentSelectedMission is non-null before SelectMission
    /// replaces it.
    /// </summary>
    private CampaignManager.MissionDesc currentSelectedMission = new CampaignManager.MissionDesc();
	public CampaignManager.MissionDesc CurrentSelectedMission{
		get { return currentSelectedMission; }
	}

	private Campaign m_currentCampaign;
    
	public UIAnimationSequencer m_animationSequencer;

	/// <summary>
	/// Inspector-set pairs that Awake indexes into the two dictionaries below. An object may appear
	/// only once, because its instance ID is a dictionary key and Add throws on a duplicate.
	/// </summary>
	public UnlockablesHandler.UnlockablePair[] m_unlockablePairs = new UnlockablesHandler.UnlockablePair[0];
	/// <summary>
	/// Groups the paired objects by unlock type so Lock and Unlock can switch a whole type at once.
	/// </summary>
	private Dictionary<UnlockType, List<GameObject>> m_unlockableObjectsByID = new Dictionary<UnlockType, List<GameObject>>();
	/// <summary>
	/// Maps an object's instance ID back to its pair so Lock and Unlock can read m_autoSetup.
	/// </summary>
	private Dictionary<int, UnlockablesHandler.UnlockablePair> m_unlockPairsByObjectID = new Dictionary<int, UnlockablesHandler.UnlockablePair>();

    /// <summary>
    /// Filled from saved ratings in Awake and handed to CampaignManager.Initialize;
    /// SetupPlayerOnlineUserData can mark further missions complete on it.
    /// </summary>
    private CampaignManager.CampaignProgress m_campaignProgress = new CampaignManager.CampaignProgress();

	/// <summary>
	/// Set by Update once the reward event fires and never cleared in this class, so that event
	/// fires at most once per screen instance.
	/// </summary>
	private bool challengeCompletePopupRequested = false;

	/// <summary>
	/// One-shot setup taken from SessionData in Start, which also clears the SessionData copy.
	/// </summary>
	public SessionData.CampaignScreenSetup		setupData;

	public ModuleContext		m_globalChallengeButton;
	public GameObject			m_globalChallengePendingNotification;
	/// <summary>
	/// When true and no reward is pending, Update fires daily_global_challenge and clears it.
	/// </summary>
	private bool				m_showNewChallengePopup=false;
	public bool ShowNewChallengePopup
	{
		get { return m_showNewChallengePopup; }
		set { m_showNewChallengePopup = value; }
	}

	/// <summary>
	/// While true, Update holds back the new-challenge popup.
	/// </summary>
	private bool				m_rewardPending =false;
	public bool RewardPending
	{
		get { return m_rewardPending; }
		set { m_rewardPending = value; }
	}
	/// <summary>
	/// Set by OnSocialNetworkLogin whatever its success flag, and never cleared here.
	/// </summary>
	private bool							m_socialloginInvoked=false;
	public bool SocialLoginInvoked{
		get { return m_socialloginInvoked; }
	}

    private void Awake()
    {
		// OnSceneChange unsubscribes itself after storing the camera position, so it runs for only
		// one transition.
		Singleton<GameManager>.Instance.OnPreTransitionScene += OnSceneChange;
        gameManager = Singleton<GameManager>.Instance;

        campaignName = gameManager.SessionData.selectedCampaign;

        // Types that repeat share one list, and each object is also indexed by instance ID for its
        // pair.
        for( int i = 0, count = m_unlockablePairs.Length; i < count; ++i )
		{
			if (!m_unlockableObjectsByID.ContainsKey(m_unlockablePairs[i].m_unlockType))
			{
				m_unlockableObjectsByID.Add(m_unlockablePairs[i].m_unlockType, new List<GameObject>());
			}
			m_unlockPairsByObjectID.Add(m_unlockablePairs[i].m_object.GetInstanceID(), m_unlockablePairs[i]);
			m_unlockableObjectsByID[m_unlockablePairs[i].m_unlockType].Add(m_unlockablePairs[i].m_object);
		}

		// Only when a TutorialManager exists does each type get locked or unlocked, using the enum
		// name as the tutorial key; otherwise the objects keep their scene state.
		if( TutorialManager.Exists )
			foreach( var unlockType in m_unlockableObjectsByID.Keys )
				if( TutorialManager.Instance.IsUnlocked( unlockType.ToString() ) )
					Unlock(unlockType);
				else
					Lock(unlockType);

        // Unlockables are set up before this check, but CampaignManager is never created when no
        // campaign is selected.
        if (string.IsNullOrEmpty(campaignName))
        {
            Debug.LogError("CampaignName is null so there is no campaign to load");
            return;
        }

		m_currentCampaign = RulesManager.Instance().GetByName<Campaign>(campaignName,true);
        // SetupPlayerOnlineUserData reads the campaign from SessionData, so it has to be stored
        // before that call.
        gameManager.SessionData.currentCampaign = m_currentCampaign;

        // convert saved level results into campaign progress
        foreach (Node n in m_currentCampaign.nodeList)
        {
            // Assumes SavedData.LevelResults holds an entry for every node id.
            LevelResultsStats stats = Singleton<GameManager>.Instance.SavedData.LevelResults[n.id];
            // Missions are read in medal order, and the k-th mission (1-based) is complete when
            // ratingAchieved >= k. For example, a rating of 2 over three missions marks the first
            // two complete and leaves the third.
            int medalCount = 1;
            foreach (Mission m in n.missionList)
            {
                if (stats.ratingAchieved >= medalCount)
                {
                    m_campaignProgress.SetMissionComplete(m.name, true);
                }
                medalCount++;
            }
        }

        // set up manager singleton
		CampaignManager.Create();
		// Has to come before SetupPlayerOnlineUserData, which asks CampaignManager.Instance
		// whether nodes are complete.
		CampaignManager.Instance.Initialize(this, campaignName, m_campaignProgress);

        // set up campaign data from the server
        SetupPlayerOnlineUserData(); // must be before FriendUserData
        SetupFriendOnlineUserData();

        // create new list for user data
        List<OnlineUser> onlineUsers = new List<OnlineUser>();

        // Add Friends userdata if any
        if (BRADALINOnlineManager.BRADALINInstance.Friends != null && BRADALINOnlineManager.BRADALINInstance.Friends.Count > 0)
        {
            // Friends go first and the player's own user is appended last.
            onlineUsers.AddRange(BRADALINOnlineManager.BRADALINInstance.Friends.Values);
        }

        // Add Self User Data
        onlineUsers.Add(BRADALINOnlineManager.BRADALINInstance.User);

        // Avatar placement starts from startPointer's position.
        CampaignManager.Instance.SetupCampaignAvatarData(onlineUsers, m_avatarPanel, m_avatarClusterPrefab, startPointer.position);

		// Both handlers are removed in OnDestroy.
		OnlineManager.Instance.FriendListUpdated += OnFriendsDataUpdated;
		OnlineManager.Instance.socialNetworkLogin += OnSocialNetworkLogin;

		
    }

	public void OnDestroy(){

		OnlineManager.Instance.FriendListUpdated -= OnFriendsDataUpdated;
		OnlineManager.Instance.socialNetworkLogin -= OnSocialNetworkLogin;

	}
    
	public void Start()
    {
		m_rulesHandle = gameObject.GetComponent<RulesHandle>();
		// Reuses a RulesHandle already on the object, or adds one.
		if( m_rulesHandle == null ){ m_rulesHandle = gameObject.AddComponent<RulesHandle>(); }
        m_popupValidator.CheckPopupsHaveBeenSetupCorrectly();

		// The scene name doubles as the name of an optional Status rule, which is applied to this
		// object only if it exists.
		string level = Application.loadedLevelName;
		Status status = RulesManager.Instance().GetByName<Status>(level,false);
		if( status!=null ){
			m_rulesHandle.RulesMixin.AddStatus( status, gameObject, gameObject ); 
		}
		m_rulesHandle.FireEvent("play_screen_music",gameObject,AudioController.Instance.gameObject);

		// The count is read before enter_scene fires and is passed along with campaign progress as
		// named arguments.
		int enterSceneCount = RulesEventsTracker.GetEventCount( Application.loadedLevelName, "enter_scene" );
		m_rulesHandle.FireEventWithArgs(
			"enter_scene",
			gameObject,
			gameObject,
			new string[]{"enterSceneCount","campaignProgress"},
			new object[]{enterSceneCount, Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress}
		);
		if (TutorialManager.Exists)
		{
			TutorialManager.Instance.SendEvent("enter_scene");
		}

        // The camera is restored only when the registered storage already holds x and y, meaning
        // an earlier visit stored them.
        bool scrollHelperSetup = ScrollHelper.RegisterScrollPositionStorage(gameManager.SessionData.campaignScrollHelper);
        if (scrollHelperSetup)
        {
            ScrollHelper.RestoreScrollPosition();
        }

        // The indicator stays hidden unless RetrieveChallengesCallback finds pending challenges,
        // and challenges are requested only while the server is connected.
        challengeModule.GetElement("INDICATOR").SetActive(false);
		if (BRADALINOnlineManager.BRADALINInstance.ServerConnected())
		{
			BRADALINOnlineManager.BRADALINInstance.GetChallenges(RetrieveChallengesCallback);
		}

        if ( newGearIndicator != null )
        {
            // new_gear_available fires only when the indicator is turned on.
            bool anyItemsNew = DoesInventoryHaveNewItems();
            newGearIndicator.SetActive( anyItemsNew );
            if ( anyItemsNew )
                m_rulesHandle.FireEvent("new_gear_available", gameObject, gameObject );
        }

        UpdateMedalGateStatus();

        UpdateAchievementsButton();

    	// A second pre-transition handler that destroys CampaignManager, fires exit_scene and then
    	// unsubscribes itself.
    	Singleton<GameManager>.Instance.OnPreTransitionScene += transitionSceneEvent_OnPreTransitionScene;

        // An interstitial is shown only when arriving from the store or friend challenges scene,
        // each with its own placement name.
        if (Singleton<GameManager>.Instance.lastSceneName == "store_screen")
        {
            ChartboostRoadhouseManager.Instance.ShowInterstitial("Store_To_Campaign");
        }
        else if (Singleton<GameManager>.Instance.lastSceneName == "friend_challenges")
        {
            ChartboostRoadhouseManager.Instance.ShowInterstitial("Challenges_To_Campaign");
        }

        setupData = Singleton<GameManager>.Instance.SessionData.campaignScreenSetup;
        Singleton<GameManager>.Instance.SessionData.campaignScreenSetup = null;

        // A null setupData, which is the case on a visit with no pending setup, skips the global
        // challenge popup.
        if( setupData != null && setupData.displayGlobalChallengePopup)
		{
			m_rulesHandle.FireEvent("daily_global_challenge");
			m_globalChallengePendingNotification.SetActive(true);
		}
    }

    /// <summary>
    /// nextMedalGate is a 1-based track number. If that node is available, the unlocked popup is
    /// shown and the gate moves 10 tracks on. Otherwise, when the node before it is complete, the
    /// gate button is shown as active.
    /// </summary>
    private void UpdateMedalGateStatus()
    {
        int medalGateTrack = gameManager.SavedData.PersistentPlayerData.nextMedalGate;
        if (m_currentCampaign.nodeList.Count >= medalGateTrack) // if the track # is for a node that exists
        {
            // For example, nextMedalGate 11 picks nodeList[10]; if it is available the popup names
            // track 11 and the next gate becomes 21.
            Node gateNode = m_currentCampaign.nodeList[medalGateTrack - 1];
            if (CampaignManager.Instance.IsNodeAvailable(gateNode))
            {
                DisplayGateUnlockedPopup(medalGateTrack);
                gameManager.SavedData.PersistentPlayerData.nextMedalGate = medalGateTrack + 10;
            }
            else
            {
                Node previousNode = m_currentCampaign.nodeList[medalGateTrack - 2];
                if (CampaignManager.Instance.IsNodeComplete(previousNode))
                {
                    NodeButton nodeBtn = null;
                    CampaignManager.Instance.GetGameObjectFromNode(gateNode, out nodeBtn);
                    if (nodeBtn != null)
                        nodeBtn.gameObject.GetComponent<CampaignNodeButton>().SetGateActive();
                }
            }
        }
    }

    private void DisplayGateUnlockedPopup(int trackNum)
    {
        // Uses the generic tutorial popup with empty main text; the body is the localized string
        // with ${trackName} replaced by the track number.
        Rules.Popup popup = RulesManager.instance.GetByName<Rules.Popup>("defaultTutorialPopupWithClose");
        string locText = string.Empty;

        string extraText = TalviNia.LocManager.Instance.GetSubstitutedLocString("medal_gate_unlocked_id", new string[] { "${trackName}" }, new string[] { trackNum.ToString() });

        PopupManager.PopupInfo pi = new PopupManager.PopupInfo(popup.popupType, locText, extraText, string.Empty, string.Empty, string.Empty, popup.lineWidth, popup.pageLength, popup.typeText, popup.trackHistory, popup.isOverlay, popup.lifetime, popup.delaytime, popup.sfxName, string.Empty, popup.buttons, popup.icon, popup);
        PopupManager.Instance.RequestPopup(pi);
    }

    /// <summary>
    /// Returns true when some gear with a model has a level above the last viewed tier and at or
    /// below current campaign progress.
    /// </summary>
    private bool DoesInventoryHaveNewItems()
    {
        List<Wargear> allWargear = RulesManager.Instance().GetAllOfType<Wargear>();

        int campaignLevel = Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress;
        int lastViewedTier = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastViewedGearTier;

        List<GameTuningData> gtuningList = RulesManager.Instance().GetAllOfType<GameTuningData>();

        // if we are at a medal and we have see new gear at this level then just return
        if (campaignLevel == lastViewedTier || campaignLevel < gtuningList[0].gameplayData.firstGearUnlockLevel)
        {
            // Also returns false while progress is below firstGearUnlockLevel from the first
            // GameTuningData entry.
            return false;
        }

        bool anyNewItems = false;
        // For example, progress 7 and lastViewedTier 4 count gear of levels 5 to 7, but only gear
        // whose first model entry names a model.
        foreach (Wargear gear in allWargear)
        {
            // only include Wargear that has a model link 
            if (gear.level <= campaignLevel && gear.level > lastViewedTier && gear.modelDataList != null
				&& gear.modelDataList.Count > 0
				&& !string.IsNullOrEmpty(gear.modelDataList[0].model))
            {
                anyNewItems = true;
                break;
            }
        }

        return anyNewItems;
    }

    private void transitionSceneEvent_OnPreTransitionScene()
    {
        CampaignManager.Destroy();
        m_rulesHandle.FireEvent("exit_scene", AudioController.Instance.gameObject);
        // Removing itself here means a second transition cannot destroy CampaignManager again.
        Singleton<GameManager>.Instance.OnPreTransitionScene -= transitionSceneEvent_OnPreTransitionScene;
    }

	void OnFriendsDataUpdated(){
		UpdatePlayerMarkers();
	}

	/// <summary>
	/// Repeats Awake's avatar setup when the friend list changes. It replaces CampaignManager's
	/// user list, resets and rebuilds the avatar clusters, then attempts a save of the campaign
	/// data.
	/// </summary>
	private void UpdatePlayerMarkers(){
		SetupPlayerOnlineUserData();
        SetupFriendOnlineUserData();

        // create new list for user data
        List<OnlineUser> onlineUsers = new List<OnlineUser>();

        // Add Friends userdata if any
        if (BRADALINOnlineManager.BRADALINInstance.Friends != null && BRADALINOnlineManager.BRADALINInstance.Friends.Count > 0)
        {
            onlineUsers.AddRange(BRADALINOnlineManager.BRADALINInstance.Friends.Values);
        }

        // Add Self User Data
        onlineUsers.Add(BRADALINOnlineManager.BRADALINInstance.User);

        CampaignManager.Instance.campaignOnlineUsers = onlineUsers;
        CampaignManager.Instance.ResetAvatarClusters();
        CampaignManager.Instance.SetupOnlineUserAvatars();

        Singleton<GameManager>.Instance.SavedData.CampaignData.AttemptSave();
	}

    /// <summary>
    /// Counts completed nodes as the player's level. If that count is below the saved progress, or
    /// SessionData flags an online discrepancy, it rebuilds the level and marks missing nodes. The
    /// result is then sent online, saved, and used to place the skier.
    /// </summary>
    private void SetupPlayerOnlineUserData()
    {
        // get the player's campaign level
        int myCampaignLevel = 0;
        foreach (Node node in gameManager.SessionData.currentCampaign.nodeList)
        {
            if (CampaignManager.Instance.IsNodeComplete(node))
                myCampaignLevel++;
        }

        // if the new campaign level is greater than the stored campaign level (or the data is considered corrupt from the server retrieval), update the stored data using the new level data
        if (myCampaignLevel < Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress || Singleton<GameManager>.Instance.SessionData.onlineCampaignDataDiscrepancy == true)
        {
            myCampaignLevel = 0;
            // The level becomes one past the highest completed node index. For example, with nodes
            // 1, 2 and 5 of 6 complete, the count is 3; a saved progress of 5 makes this scan
            // return 5, and nodes 3 and 4 are then filled in.
            for (int i = gameManager.SessionData.currentCampaign.nodeList.Count - 1; i >= 0; i--)
            {
                if (CampaignManager.Instance.IsNodeComplete(gameManager.SessionData.currentCampaign.nodeList[i]))
                {
                    myCampaignLevel = i + 1;
                    break;
                }
            }

            //fill in the rest of the nodes as completed
            for (int i = 0; i < myCampaignLevel; i++)
            {
                Node node = gameManager.SessionData.currentCampaign.nodeList[i];
                if (!CampaignManager.Instance.IsNodeComplete(node))
                {
                    LevelResultsStats stats = new LevelResultsStats();
                    if (Singleton<GameManager>.Instance.SavedData.LevelResults.ContainsKey(node.id))
                        stats = Singleton<GameManager>.Instance.SavedData.LevelResults[node.id];

                    // just use the first mission for the best time, since that is the only one that matters
                    stats.bestTime = node.missionList[0].value;
                    stats.bestSkill = 0;
                    stats.ratingAchieved = 1;
                    stats.perfectUllr = false;

                    // Only the first mission of each filled-in node is marked complete on the
                    // campaign progress.
                    m_campaignProgress.SetMissionComplete(node.missionList[0].name, true);
                }
            }
        }

        // BRADALIN handling
        BRADALINOnlineManager.BRADALINInstance.SetCampaignLevel(myCampaignLevel);

		// Saved progress is overwritten and the game saved on every call, even when the level is
		// unchanged.
		Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress = myCampaignLevel;
		Singleton<GameManager>.Instance.Save();

        // Remember the last campaign level sent to swrve
        if (myCampaignLevel != gameManager.SessionData.swrveLastCampaignLevelSent)
        {
            Dictionary<string, string> userUpdate = new Dictionary<string, string>();
            userUpdate.Add("CampaignLevel", myCampaignLevel.ToString());
            gameManager.SessionData.swrveLastCampaignLevelSent = myCampaignLevel;
        }

        // With a social connection or a social ID, the skier object is hidden and the level is
        // copied to the online user. Otherwise the skier is shown at the avatar position for the
        // saved progress.
        if (BRADALINOnlineManager.BRADALINInstance.SocialNetworkConnected() || (BRADALINOnlineManager.BRADALINInstance.User != null && !String.IsNullOrEmpty(BRADALINOnlineManager.BRADALINInstance.User.socialID)))
		{
			skier.SetActive(false);
            BRADALINOnlineManager.BRADALINInstance.User.CampaignLevel = Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress;
		}
		else 
		{
			skier.SetActive(true);
			skier.transform.position = Singleton<CampaignManager>.Instance.GetAvatarPosition(Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress);
		}
    }

    /// <summary>
    /// Copies each friend's campaign level into saved campaign data keyed by social ID; with no
    /// friends nothing is written.
    /// </summary>
    private void SetupFriendOnlineUserData()
    {
        // Campaign avatar setup.
        // retrieved the array list of users from successful Friend Authenication
        // Add this information to an offline data structure to establish this friend's level.
        if (BRADALINOnlineManager.BRADALINInstance.Friends != null && BRADALINOnlineManager.BRADALINInstance.Friends.Count > 0)
        {
            foreach (BRADALINOnlineUser f in BRADALINOnlineManager.BRADALINInstance.Friends.Values)
            {
                Singleton<GameManager>.Instance.SavedData.CampaignData.SetFriendData(f.socialID, f.CampaignLevel);
            }
        }
    }

    
    /// <summary>
    /// A non-zero error or a null response is logged and leaves the indicator hidden. Otherwise the
    /// challenge data is updated and the indicator shows the number of Pending friend challenges,
    /// and only if that number is above zero.
    /// </summary>
    private void RetrieveChallengesCallback(object r,int error)
    {
        if (error != 0 || r == null)
        {
            Debug.LogError("There was an error in the response : RetrieveChallengesCallback");
            return;
        }

        BRADALINOnlineManager.BRADALINInstance.UpdateChallengeData(r);

        int numNewChallenges = 0;
        foreach (ChallengeData cData in BRADALINOnlineManager.BRADALINInstance.FriendChallenges)
        {
            if (cData.status == ChallengeStatus.Pending)
                numNewChallenges++;
        }

        if (numNewChallenges > 0)
        {
            //Show new challenge indicator.
            challengeModule.GetElement("INDICATOR").SetActive(true);
            challengeModule.GetElement<UILabel>("INDICATOR_NUMBER").text = numNewChallenges.ToString();
        }
    }
    /// <summary>
    /// Stores the camera position into the SessionData storage registered in Start, so the next
    /// Start can restore it.
    /// </summary>
    public void OnSceneChange()
    {
        ScrollHelper.StoreScrollPosition();
        Singleton<GameManager>.Instance.OnPreTransitionScene -= OnSceneChange;
    }

    #region CampaignCallback Overrides
    public override void OnRegisterNodeButton(NodeButton nodeButton)
    {
        // By default the controllers will get wired up and then everything will get loaded into the slots
        // OnRegisterNode will happen on construction where SetMissionAsComplete is used when level is complete
        // So this makes it so that OnRegisterNode and SetMissionAsComplete will now be able to store the missions

        CampaignNodeButton cnb = (CampaignNodeButton)nodeButton;

        cnb.m_campaignScreenContext = this;
        cnb.m_campaignRulesHandle = m_rulesHandle;
    }
    /// <summary>
    /// Copies the mission, its node and campaign, and its content as the scene definition into
    /// SessionData, asks for the boost popup, then loads the pre-race scene.
    /// </summary>
    public override void SelectMission(CampaignManager.MissionDesc missionDesc)
    {
        currentSelectedMission = missionDesc;

        // previously set bang, boost and power-up values
        gameManager.SessionData.sceneDefinitionName = missionDesc.mission.content;
        gameManager.SessionData.currentCampaign = missionDesc.campaign;
        gameManager.SessionData.currentMission = missionDesc.mission;
        gameManager.SessionData.currentNode = missionDesc.node;
		gameManager.SessionData.currentNodeID = missionDesc.node.id;

        gameManager.SessionData.preRaceScreenSetupData.displayBoostPopup = true;

        Singleton<GameManager>.Instance.TransitionScene("pre_race_screen");
    }

    public override void SetVisualLink(GameObject node, Vector3 node1Position, Vector3 node2Position)
    {
        //no use
    }
    #endregion CampaignCallback Overrides

    #region UI Event Handlers
    public override void OnPlayLevel(GameObject go)
    {
    }

    /// <summary>
    /// Re-evaluates the achievements button after any login result.
    /// </summary>
    public void OnSocialNetworkLogin(string identifier, bool success)
    {
		m_socialloginInvoked = true;
        UpdateAchievementsButton();
    }

    public void ShowAchievements()
    {
		OnlineManager.Instance.ShowAchievementsUI();
        // Clears the viewed flags first so the next UpdateAchievementsButton would also find
        // nothing new.
        AchievementManager.Instance.MarkAllUnlockedAchievementsViewed(); // remove the new rewards indicator when player goes to the achievements page
        m_achievementsButton.SetElementActive("NEW_INDICATOR", false);
    }

    /// <summary>
    /// Hides the button when OnlineManager reports no achievements; otherwise NEW_INDICATOR shows
    /// when any completed achievement is still unviewed.
    /// </summary>
    public void UpdateAchievementsButton()
    {
        bool showButton = OnlineManager.Instance.HasAchievements();
        m_achievementsButton.gameObject.SetActive(showButton);
        if (showButton)
        {
            bool anyNewRewards = false;
            Dictionary<string, AchievementInstance> instances = AchievementManager.Instance.AchievementInstances;
            foreach (AchievementInstance instance in instances.Values)
            {
                if ( !instance.instanceData.viewed && instance.Completed() )
                {
                    anyNewRewards = true;
                    break;
                }
            }
            m_achievementsButton.SetElementActive("NEW_INDICATOR", anyNewRewards);
        }
    }

    // called when a mission is selected that is disabled due to prereqs not being complete
    public override void SelectLockedMission(CampaignManager.MissionDesc missionDesc)
    {
        // Collects the node's failed conditions, and the popup text comes only from the first
        // failure.
        List<Condition> fails = new List<Condition>();
        missionDesc.node.conditions.Evaluate("CampaignScreenContext.SelectLockedMission",missionDesc.node,missionDesc.node,fails);
        if ( fails.Count == 0 )
        {
            Debug.LogError("There seems to be no fail conditions returned even though we can't get to node");
            return;
        }

        string locName = fails[0].locName!=null ? LocManager.Instance.GetLocString(fails[0].locName.id) : string.Empty ;
        // A missing or empty localized name means no popup is shown.
        if( !string.IsNullOrEmpty(locName) )
        {
            string goldMedalValue = fails[0].datas.GetMaybe("GoldMedals");
            string medalText = " x " + goldMedalValue;
            string locationName = missionDesc.node.location;
            // TrimStart drops any leading run of the characters N, o, d and e, not just the
            // prefix, so "Node12" becomes "12" and "NoNo3" becomes "3".
            locationName = locationName.TrimStart(new char[]{'N','o','d','e'});
            string defendText = locName + " " + locationName;

            Rules.Popup popup = RulesManager.instance.GetByName<Rules.Popup>("medalGate");

            PopupManager.PopupInfo pi = new PopupManager.PopupInfo(popup.popupType, defendText, medalText, string.Empty, string.Empty, string.Empty, popup.lineWidth, popup.pageLength, popup.typeText, popup.trackHistory, popup.isOverlay, popup.lifetime, popup.delaytime, popup.sfxName, string.Empty, popup.buttons, popup.icon, popup);
            PopupManager.Instance.RequestPopup(pi); 
        }
    }

    public override void SelectCollectMission(CampaignManager.MissionDesc missionDesc)
    {
        
    }
    
    public override void AdvanceToNextCampaign()
    {
        
    }
    
    public override void ReturnToPreviousCampaign()
    {
        
    }
    
    public override void ReturnToCampaign(GameObject go)
    {
        
    }
    public override void ReturnToMainMenu()
    {
    }
    
    //Bottom Buttons
    public override void OpenInventory()
    {
        
    }
    
    public override void OpenShop()
    {
        
    }
    
    public override void GoToPvp()
    {
        
    }
    #endregion Ui Event Handlers


	#region Unlockables
	/// <summary>
	/// Unknown types are ignored, and only objects whose pair has m_autoSetup set are activated.
	/// </summary>
	public void Unlock(UnlockType unlockType)
	{
		if (m_unlockableObjectsByID.ContainsKey(unlockType))
		{
			for (int i = 0, count = m_unlockableObjectsByID[unlockType].Count; i < count; ++i)
			{
				if (m_unlockPairsByObjectID[m_unlockableObjectsByID[unlockType][i].GetInstanceID()].m_autoSetup)
				{
					m_unlockableObjectsByID[unlockType][i].SetActive(true);
				}
			}
		}
	}
	/// <summary>
	/// Mirror of Unlock: only m_autoSetup objects are deactivated.
	/// </summary>
	public void Lock(UnlockType unlockType)
	{
		if (m_unlockableObjectsByID.ContainsKey(unlockType))
		{
			for (int i = 0, count = m_unlockableObjectsByID[unlockType].Count; i < count; ++i)
			{
				if (m_unlockPairsByObjectID[m_unlockableObjectsByID[unlockType][i].GetInstanceID()].m_autoSetup)
				{
					m_unlockableObjectsByID[unlockType][i].SetActive(false);
				}
			}
		}
	}

#endregion


//====================================
//====== Global Challenge Code  ======
//====================================

	private bool challengeOver = false;
	/// <summary>
	/// Allows only one outstanding challenge data request; ChallengeDataReceived clears it.
	/// </summary>
	private bool newChallengeDataRequested = false;
	/// <summary>
	/// Counts re-requests toward maxChallengeDataRequests.
	/// </summary>
	private int challengeDataRequests = 0;
	/// <summary>
	/// Runs three steps each frame. It awards global challenge rewards once all pending data exist
	/// and the player last raced a different challenge than the active one. It shows the
	/// new-challenge popup when no reward is pending. It refreshes the countdown label and requests
	/// new data when the challenge is over.
	/// </summary>
	public void Update()
	{
		SessionData session = Singleton<GameManager>.Instance.SessionData;
		PlayerData playerData = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;

		if ( session.pendingRewardGlobalChallengeData != null && 
				session.pendingRewardGlobalChallengeLeaderboardData != null &&
				session.pendingRewardGlobalChallengePlayerResultData != null &&
				playerData.lastRacedGlobalChallengeID >= 0  &&
				session.globalChallengeData.challengeID != playerData.lastRacedGlobalChallengeID &&
				!challengeCompletePopupRequested)
		{
			m_rulesHandle.FireEvent( "award_global_challenge_rewards" );
			challengeCompletePopupRequested = true;
			m_rewardPending=false;
			challengeOver = false;

			// Cleared so the new-challenge popup does not also fire in the same frame.
			m_showNewChallengePopup = false;
		}

		if( m_showNewChallengePopup && !m_rewardPending )
		{
			m_showNewChallengePopup=false;
			challengeOver = false;
			m_rulesHandle.FireEvent("daily_global_challenge");
		}

		// Shown unchanged when no end time is known.
		string timerString = "--:--:--";
		if( session.globalChallengeEndTime.HasValue )
		{
			TimeSpan totalTime = session.globalChallengeEndTime.Value - DateTime.UtcNow;
			int hours, minutes, seconds;
			int unused = 0;
			TimeHelper.GetTimeFormat(totalTime.TotalSeconds, out hours, out minutes, out seconds, out unused);

			// The challenge counts as over only when the split time has zero hours and minutes and
			// negative seconds.
			if (hours == 0 && minutes == 0 && seconds < 0)
			{
				challengeOver = true;
			}

			// Any negative part clamps the display to 00:00:00.
			if (hours < 0 || minutes < 0 || seconds < 0)
			{
				hours = 0;
				minutes = 0;
				seconds = 0;
			}

			timerString = "";
			// Each field goes through PadIntegerInString with width 2 before the colons join them
			// as hours:minutes:seconds.
			timerString += StringHelper.PadIntegerInString(hours.ToString(), 2);
			timerString += ":";
			timerString += StringHelper.PadIntegerInString(minutes.ToString(), 2);
			timerString += ":";
			timerString += StringHelper.PadIntegerInString(seconds.ToString(), 2);
		}

		m_globalChallengeButton.GetElement<UILabel>("TIME").text = timerString;

		// A new request is made only when none is outstanding; if the challenge is still over
		// after the reply, the next frame asks again.
		if( challengeOver && !newChallengeDataRequested )
		{
			Singleton<GameManager>.Instance.SessionData.RequestActiveGlobalChallengeData();
			newChallengeDataRequested = true;
			challengeDataRequests++;
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		//this is to handle critical transitions when on the campaign screen
		// such as when someone is too quick or someone has left this screen open
		// a long time, so the time is about out
		if( pauseStatus == false )
		{
			// On resume, data is requested without checking the outstanding-request flag.
			Singleton<GameManager>.Instance.SessionData.RequestActiveGlobalChallengeData();
		}
	}

	/// <summary>
	/// Ends the over state when the received challenge ID differs from the saved current one, or
	/// after three requests. For example, three replies with the same ID make the third call reset
	/// challengeOver and the counter.
	/// </summary>
	public void ChallengeDataReceived()
	{
		newChallengeDataRequested = false;
		if( Singleton<GameManager>.Instance.SessionData.globalChallengeData.challengeID != Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.currentGlobalChallengeID ||
			challengeDataRequests >= maxChallengeDataRequests )
		{
			challengeOver = false;
			challengeDataRequests = 0;
		}
	}

	public void GlobalChallengeButtonPressed(GameObject source)
	{
		// While offline a modal popup is shown instead of leaving the screen.
		if( Singleton<OnlineManager>.Instance.ServerConnected() == false )
		{
			Rules.Popup popup = Rules.RulesManager.Instance().GetByName<Rules.Popup>("globalChallengeModal");
			PopupManager.Instance.RequestPopup( new PopupManager.PopupInfo(popup) );
		}
		else
		{
			TutorialManager.TrySendEvent( "global_challenge_race" );
			Singleton<GameManager>.Instance.TransitionScene( "global_pre_race_screen" );
		}
	}

	public void SocialLoginPopupDismissedCallback()
	{
		// Drops the one-shot login handler when the login popup is dismissed without a login.
		Singleton<OnlineManager>.Instance.socialNetworkLogin -= SuccessfulSocialLoginCallback;;
	}

	public void SuccessfulSocialLoginCallback(string identifier, bool success)
	{
		// Unsubscribes first so the handler reacts to a single login; challenge data is requested
		// only on success.
		Singleton<OnlineManager>.Instance.socialNetworkLogin -= SuccessfulSocialLoginCallback;

		if( success )
		{
			Singleton<GameManager>.Instance.SessionData.RequestActiveGlobalChallengeData();
		}
	}
}
