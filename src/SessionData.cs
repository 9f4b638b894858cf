/*
 * Holds per-session state and drives the global challenge fetch. Initialize hooks login success
 * and both sides of scene transitions. The active challenge is requested on login, and also before
 * a transition when none is cached or its end time has passed.
 * RetrieveActiveGlobalChallengeCallback parses the response and compares it with the persisted
 * challenge IDs. When the last raced challenge has changed, it asks for that challenge's
 * definition, leaderboard and player result. It then raises popup flags and requests the end time.
 * After each transition, queued online gifts are shown one popup at a time. The notification
 * delegates schedule local notifications and store their IDs as a pipe-separated string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameConst;
using Utilities;
using TalviNia;
using Tutorial;
using System;

using SocialWrapper;

/// <summary>
/// Acts as a container for SessionData init. 
/// Non-persistent data should be placed here.
/// </summary>
public class SessionData
{
	#region Data Classes
	public string sceneDefinitionName;
	public bool DEBUG_LoopLevel;
	public string currentSceneName = string.Empty;
	public float targetRecord; //pass to level to be used instead of default 0
	public string selectedCampaign = "ForgeWorld";
	public CampaignScrollPosition campaignScrollHelper = new CampaignScrollPosition();

	public Rules.Campaign currentCampaign;
	public int currentNodeID = -1;
	public Rules.Node currentNode;
	public Rules.Mission currentMission;
	public int swrveLastCampaignLevelSent = 0;
	
	/// <summary>
	/// Built by CreateInventoryPlayer, kept across scene loads and left inactive; calling
	/// CreateInventoryPlayer again destroys the previous object first.
	/// </summary>
	public GameObject InventoryPlayerObject = null;

	//------------------------------------------

	public Hashtable characterData = new Hashtable();
	
	//Variables for setting the RaceResults setup. Pass by Race handler (campaign, challenges, ghosts)
	public RaceResultsData raceResultsData = new RaceResultsData();
	/// <summary>
	/// Filled by whichever handler ran the race. The mission lists start null, while the two race
	/// ID lists start empty.
	/// </summary>
	public class RaceResultsData
	{
        public List<int> completedRaceIDs = new List<int>();
        public List<int> newCompletedRaceIDs = new List<int>();
        public List<Rules.Mission> completedMissions; //All missions completed for Level.  
		public List<Rules.Mission> newCompletedMissions; //Missions completed this level.
        public Rules.Mission bonusMission; //linear supp missions
		public float levelTime;
		public float levelBestTime;
        public bool defeatedGhost = false;
		public bool win = false;
        public bool newMissionAchieved = false;
		public bool error = false;
        public float levelSkillAverage;
        public bool setBestTime = false;
        public bool setBestSkill = false;
        public GhostCreator ghostForResult;
        public LevelEventStats startStats;
        public LevelEventStats jumpStats;
        public LevelEventStats turnStats;
        public LevelEventStats proJumpStats;
        public LevelEventStats allObstacleStats;
	}
	
	public RaceSetupData raceSetupData = new RaceSetupData();
	public class RaceSetupData    //access wrapper
	{
		public RaceType type;
		
		/// <summary>
		/// type is never initialized explicitly, so a new RaceSetupData starts as NoneSelected, the
		/// first member with value 0.
		/// </summary>
		public enum RaceType
		{
			NoneSelected,
			Campaign,
			Challenge,
            GlobalChallenge
		}
		
		public TargetGoal targetGoal = new TargetGoal();
		public class TargetGoal
		{	
			public Rules.Mission mission;
			//*********** new access wrapper ***********
			public GameConst.Enums.MissionTypes missionType;
			public OnlineUser opponent;
			public float goalValue;
		}
		
		public string ghostID;
		public float ghostScore;
        public bool enableGhost = true;
		public bool usingWax = false;
        public bool usingUllr = false;
		public bool usingRestart = false;
		public string rawGhostData;
	}
	public RaceSessionData raceSessionData = new RaceSessionData();
	public class RaceSessionData
	{
		public int restartsUsed;
        public int flowsUsed;
        public int rewindsUsed;
	}

    /// <summary>
    /// base data class for prescreens
    /// </summary>
	public abstract class PreScreenSetupData { }
	
	/// <summary>
	/// data kept across the race session. set up in the pre screen
	/// </summary>
	public PreRaceScreenData preRaceScreenSetupData = new PreRaceScreenData();
	public class PreRaceScreenData : PreScreenSetupData
	{
		public int reminderCountdown;
        public bool displayBoostPopup = true;

	}
	
	/// <summary>
	/// item shop setup
	/// </summary>
	[System.Serializable]
	public class ItemShopScreenSetup : PreScreenSetupData
	{
		public string category;
		public int index;
	}
	/// <summary>
	/// Unlike the ad and garbage collector setups, this field and inventoryScreenSetup start null,
	/// so readers must check before use.
	/// </summary>
	public ItemShopScreenSetup itemShopScreenSetup;

    public InventoryScreenSetup inventoryScreenSetup;
    public class InventoryScreenSetup : PreScreenSetupData
    {
        public int campaignLevel;
    }

    public AdScreenSetup adScreenSetup = new AdScreenSetup();
    public class AdScreenSetup : PreScreenSetupData
    {
        public bool playVideo;
        public string zoneKey;
    }

	public GarbageCollectorSceneSetup garbageCollectorSceneSetup = new GarbageCollectorSceneSetup();
	public class GarbageCollectorSceneSetup : PreScreenSetupData
	{
		public string sceneName = string.Empty;
	}

	/// <summary>
	/// Starts null. RetrieveActiveGlobalChallengeCallback creates it on demand when it must defer
	/// the new challenge popup because no CampaignScreenContext was found.
	/// </summary>
	public CampaignScreenSetup campaignScreenSetup;
	public class CampaignScreenSetup : PreScreenSetupData
	{
		public bool playUnlockedNewNodeAnimation;
        public bool displayGlobalChallengePopup;
	}
	//------------------------------------------
	
	#endregion

    //Cheating Variables
    public bool onlineCampaignDataDiscrepancy;
    public int consecutiveLossCount;

    public bool isElligibleForULLRTutorial;

	public SessionData()
	{

	}

	/// <summary>
	/// Must run after the online, game and rules managers exist. Each call adds the three handlers
	/// again, because += on an event adds another subscription even for a handler already attached,
	/// so a second call makes every handler run twice per event.
	/// </summary>
	public void Initialize()
	{
        OnlineManager.Instance.loginSucceededEvent += OnOnlineLoginSucceeded;
        GameManager.Instance.OnPreTransitionScene += preTransitionScene;
        GameManager.Instance.OnPostTransitionScene += postTransitionScene;
        CreateInventoryPlayer();
	}

    public string lastRaceLost = string.Empty;

    /// <summary>
    /// Null until the first successful active challenge response; preTransitionScene treats null as
    /// a reason to request again.
    /// </summary>
    public GlobalChallengeData globalChallengeData = null;
    /// <summary>
    /// This field and the next two hold the last raced challenge's definition, its leaderboard rows
    /// and the player's own row. Each is written by its own callback, and a failed call leaves that
    /// field unchanged.
    /// </summary>
    public GlobalChallengeData pendingRewardGlobalChallengeData = null;
    public GlobalChallengeLeaderboardData[] pendingRewardGlobalChallengeLeaderboardData = null;
    public GlobalChallengeLeaderboardData pendingRewardGlobalChallengePlayerResultData = null;
    public float challengeRacePersonalBestScore;
    public float challengeRaceLostScore;
    public bool challengeScoreIsPersonalBest;
    /// <summary>
    /// Null until the end time callback parses a value; it is compared against UtcNow before each
    /// scene transition.
    /// </summary>
    public System.DateTime? globalChallengeEndTime;    

    /// <summary>
    /// The response and error arguments are ignored; a request goes out only when the online state
    /// is ONLINE.
    /// </summary>
    void OnOnlineLoginSucceeded(object response, int error)
    {
        if (OnlineManager.Instance.State == OnlineState.ONLINE)
        {
            BRADALINOnlineManager.BRADALINInstance.RequestActiveGlobalChallengeData(
                new WWWCallHelper.CallResponse(RetrieveActiveGlobalChallengeCallback));
        }
    }

    /// <summary>
    /// Runs after every scene transition so queued gifts appear in the new scene; with an empty
    /// queue it returns at once.
    /// </summary>
    void postTransitionScene()
    {
        ExecuteAvailableOnlineGifts();
    }
    
    /// <summary>
    /// Requests the active challenge when online and either nothing is cached or the cached end
    /// time has been reached. Example: an end time of 12:00:00 UTC and a current time of 12:00:05
    /// give -5 seconds, which is not above 0, so a request goes out. Neither branch clears the
    /// cached values, so this repeats on each transition until a later end time is stored.
    /// </summary>
    void preTransitionScene()
    {
        if (OnlineManager.Instance.State == OnlineState.ONLINE && globalChallengeData == null)
        {
            BRADALINOnlineManager.BRADALINInstance.RequestActiveGlobalChallengeData(
                new WWWCallHelper.CallResponse(RetrieveActiveGlobalChallengeCallback));
        }
        else if (OnlineManager.Instance.State == OnlineState.ONLINE && globalChallengeEndTime.HasValue && ((globalChallengeEndTime.Value - System.DateTime.UtcNow).TotalSeconds <= 0))
        {
            BRADALINOnlineManager.BRADALINInstance.RequestActiveGlobalChallengeData(
                new WWWCallHelper.CallResponse(RetrieveActiveGlobalChallengeCallback));
        }
    }  

    /// <summary>
    /// Unlike the event handlers, this sends the request without checking the online state.
    /// </summary>
    public void RequestActiveGlobalChallengeData()
    {
        BRADALINOnlineManager.BRADALINInstance.RequestActiveGlobalChallengeData(
            new WWWCallHelper.CallResponse(RetrieveActiveGlobalChallengeCallback));
    }

    void RetrieveActiveGlobalChallengeCallback(object r, int error)
    {
        // On failure the previous globalChallengeData stays in place. A response that is not a
        // dictionary array is ignored without a log.
        if (error != 0 || r == null)
        {
            Debug.LogError("There was an error in the response : RetrieveChallengesCallback");
            return;
        }
                     
        var dictArray = r as Dictionary<string, object>[];
        if (dictArray != null)
        {
            // GlobalChallengeData casts its input to List, so the array is copied into a list;
            // otherwise that cast would give null.
            List<Dictionary<string, object>> dict = new List<Dictionary<string, object>>(dictArray);
            globalChallengeData = new GlobalChallengeData(dict);

            // Check if there is a pending reward and call for a record refresh if we don't already have one
            CampaignScreenContext context = null;
            // While the global challenge feature is locked, the response is only stored, screens
            // are notified and the end time is requested; no reward or popup checks run.
            if (TutorialManager.Instance.IsUnlocked(Tutorial.UnlockType.GlobalChallenges.ToString()))
            {
                // context is set only when an object named ScreenContext carrying a
                // CampaignScreenContext exists; otherwise the popup flag is kept in
                // campaignScreenSetup instead.
                GameObject obj = GameObject.Find("ScreenContext");
                if (obj)
                    context = obj.GetComponent<CampaignScreenContext>();

                int lastRaceID = GameManager.Instance.SavedData.PersistentPlayerData.lastRacedGlobalChallengeID;
                // A non-negative saved ID that differs from the active challenge marks a finished
                // challenge whose reward is still pending; a negative ID means there is none. The
                // saved ID is not cleared here, so every successful response repeats these three
                // requests while it stays set.
                if (lastRaceID >= 0 && globalChallengeData.challengeID != lastRaceID)
                {
                    // The three requests run independently and fill
                    // pendingRewardGlobalChallengeData, the leaderboard array and the player row
                    // through their own callbacks.
                    BRADALINOnlineManager.BRADALINInstance.GetChallengeDataByID(lastRaceID, new WWWCallHelper.CallResponse(RetrievePendingRewardGlobalChallengeCallback));
                    BRADALINOnlineManager.BRADALINInstance.GetGlobalChallengeLeaderboard(lastRaceID, 0, 3, false, false, new WWWCallHelper.CallResponse(RetrievePendingRewardGlobalChallengeLeaderboardCallback));
                    BRADALINOnlineManager.BRADALINInstance.GetRaceResultsByPlayerID(lastRaceID, false, new WWWCallHelper.CallResponse(RetrievePendingRewardGlobalChallengePlayerResultCallback));

                    if (context)
                        context.RewardPending = true;
                }

                // A new active ID is stored and the saved per-challenge progress is reset, so this
                // block runs once for each new challenge ID.
                if (GameManager.Instance.SavedData.PersistentPlayerData.currentGlobalChallengeID != globalChallengeData.challengeID)
                {
                    GameManager.Instance.SavedData.PersistentPlayerData.currentGlobalChallengeID = globalChallengeData.challengeID;
                    GameManager.Instance.SavedData.PersistentPlayerData.globalChallengeData.ResetForNextChallenge();
                   
                    if (context)
                        context.ShowNewChallengePopup = true;
                    else
                    {
                        if (campaignScreenSetup == null)
                            campaignScreenSetup = new CampaignScreenSetup();

                        // When a reward is pending (lastRaceID 0 or more),
                        // displayGlobalChallengePopup is left as it was.
                        if (lastRaceID <= -1) // This means no pending reward
                            campaignScreenSetup.displayGlobalChallengePopup = true;
                    }

                }
            }

            // The screen event through ScreenContext.Instance takes priority; the context found
            // above is called directly only when no ScreenContext instance exists.
            if (ScreenContext.Instance != null)
                ScreenContext.Instance.FireScreenEvent("global_challenge_data_retrieved", ScreenContext.Instance.gameObject);
            else if (context != null)
                context.ChallengeDataReceived();

            // The end time is requested only after a dictionary array response has been parsed.
            BRADALINOnlineManager.BRADALINInstance.RequestActiveGlobalChallengeEndTime(
                new WWWCallHelper.CallResponse(RetrieveGlobalChallengeEndTimeCallback));
        }
    }

    void RetrievePendingRewardGlobalChallengeCallback(object r, int error)
    {
        if (error != 0 || r == null)
        {
            Debug.LogError("There was an error in the response : RetrievePendingRewardGlobalChallengeCallback");
            return;
        }

        var dictArray = r as Dictionary<string, object>[];
        if (dictArray != null)
        {
            List<Dictionary<string, object>> dict = new List<Dictionary<string, object>>(dictArray);
            pendingRewardGlobalChallengeData = new GlobalChallengeData(dict);
        }
    }

    /// <summary>
    /// Keeps the server's row order. An empty array yields a zero-length array, not null.
    /// </summary>
    void RetrievePendingRewardGlobalChallengeLeaderboardCallback(object r, int error)
    {
        if (error != 0 || r == null)
        {
            Debug.LogError("There was an error in the response : RetrievePendingRewardGlobalChallengeCallback");
            return;
        }

        var dictArray = r as Dictionary<string, object>[];
        if (dictArray != null)
        {
            List<Dictionary<string, object>> dict = new List<Dictionary<string, object>>(dictArray);
            int numEntries = dict.Count;
            pendingRewardGlobalChallengeLeaderboardData = new GlobalChallengeLeaderboardData[numEntries];
            for (int i = 0; i < numEntries; ++i)
            {
                pendingRewardGlobalChallengeLeaderboardData[i] = new GlobalChallengeLeaderboardData(dict[i]);
            }
        }
    }

    void RetrievePendingRewardGlobalChallengePlayerResultCallback(object r, int error)
    {
        if (error != 0 || r == null)
        {
            Debug.LogError("There was an error in the response : RetrievePendingRewardGlobalChallengeCallback");
            return;
        }

        var dictArray = r as Dictionary<string, object>[];
        // Only the first row is used. An empty array logs an error and keeps the previous value.
        if (dictArray != null && dictArray.Length > 0)
        {
            List<Dictionary<string, object>> dict = new List<Dictionary<string, object>>(dictArray);
            pendingRewardGlobalChallengePlayerResultData = new GlobalChallengeLeaderboardData(dict[0]);                
        }
        else
            Debug.LogError("Failed to retrieve player result data - numEntries 0");
    }

    void RetrieveGlobalChallengeEndTimeCallback(object r, int error)
    {
        if (error != 0 || r == null)
        {
            Debug.LogError("There was an error in the response : RetrieveGlobalChallengeEndTimeCallback");
            return;
        }

        // Expects a dictionary whose "result" entry is a string. A missing entry, a non-string
        // value or "0" leaves globalChallengeEndTime unchanged.
        var dictionary = r as Dictionary<string, object>;
        string result = (dictionary != null && dictionary.ContainsKey("result")) ? dictionary["result"] as string : null;
        if (dictionary != null && dictionary.Count > 0 && result != null && result != "0")
        {
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read; preTransitionScene compares the parsed value with UtcNow.
            globalChallengeEndTime = System.DateTime.Parse(result);
        }
    }

    /// <summary>
    /// Drains onlineGiftDataQueue one popup at a time. When the popup is shown, it calls
    /// OnGiftPopupDisplay, which dequeues one gift; when it is closed, it calls this method again.
    /// With two gifts queued, the first popup shows gift one, closing it requests a second popup
    /// for gift two, and closing that finds the queue empty and stops.
    /// </summary>
    public void ExecuteAvailableOnlineGifts()
    {
        // early out if we don't have gifts
        if (onlineGiftDataQueue.Count == 0)
        {
            return;
        }

        // Grab the template for the popup
        var giftPopupTemplate = Rules.RulesManager.instance.GetByName<Rules.Popup>("giftPopup", true);

        // setup our popup
        var popupInfo = new TalviNia.PopupManager.PopupInfo(giftPopupTemplate);
        popupInfo.PopupClosed.Add(ExecuteAvailableOnlineGifts);
        popupInfo.PopupRequested.Add(OnGiftPopupDisplay);
        TalviNia.PopupManager.Instance.RequestPopup(popupInfo);
    }

    /// <summary>
    /// Each display consumes exactly one queued entry; a null entry leaves the gift module
    /// unpopulated.
    /// </summary>
    void OnGiftPopupDisplay()
    {
        var giftData = onlineGiftDataQueue.Dequeue();
        if (giftData != null)
        {
            // Builds reward data from the gift's item ID and quantity, then hands both the gift
            // and the rewards to the module named GiftItemModule.
            var rewards = new Rules.KeyValueData("loot", "type");
            GameLogicFunctions.AppendToKeyValueData(ref rewards, giftData.itemID, giftData.itemQuantity);

            // setup our game item
            var giftModule = ModuleContext.GetModule<GiftItemModule>("GiftItemModule");
            giftModule.Populate(giftData);
            giftModule.SetRewards(rewards);
        }
    }

    // Online Gifts (for storing online gift data so it can be played during flow of "what's new")
    public Queue<OnlineGiftData> onlineGiftDataQueue = new Queue<OnlineGiftData>();

    public FriendChallengeData friendChallengeData = new FriendChallengeData();
    /// <summary>
    /// Working state for one friend challenge. user1 and user2 start as empty UserData, and
    /// ReadChallenge fills user2, the track and the gear flag from a server challenge.
    /// </summary>
    public class FriendChallengeData
    {               
        public LastChanceScreenContext.Context screenContext;
        public Rules.ChallengeTracks.TrackData trackSelected;
        
        public int challengeID;
        public bool matchGear;        
        public bool sendChallenge;
        public string ghostData;
                
        public class UserData
        {
            public BRADALINOnlineUser user;
            public int rating = 0;
            public float? time = null;
            public List<string> gear;
            public bool usedWax = false;
        };
        public UserData user1 = new UserData();
        public UserData user2 = new UserData();
        public BRADALINOnlineUser winnerResults = null;
        public bool claimReward = false;
        public bool errorSending = false;

        /// <summary>
        /// Reads a challenge from the server's list: its ID, the friend with the gear and time raced,
        /// the track and whether gear is matched. The friend must be in the player's Friends.
        /// </summary>
        public void ReadChallenge(ChallengeData challenge)
        {
            challengeID = challenge.challengeID;
            // The explicit cast throws InvalidCastException when the Friends entry is a different
            // user type.
            user2.user = (BRADALINOnlineUser)BRADALINOnlineManager.BRADALINInstance.Friends[challenge.otherSocialID];
            user2.rating = challenge.challengeGear;
            user2.time = challenge.challengeTime;
            trackSelected = Rules.RulesManager.Instance().GetByID<Rules.ChallengeTracks.TrackData>(challenge.challengeTrackID);
            matchGear = challenge.matchedGear;
        }
    }    

    /// <summary>
    /// Spawns the new object at the origin with no parent, keeps it across scene loads, equips it
    /// from saved player data and then deactivates it. Unity defers Destroy on the old object to
    /// the end of the frame, so both objects exist briefly.
    /// </summary>
    public void CreateInventoryPlayer()
    {
        // destroy if we already have on
        if (InventoryPlayerObject != null)
            GameObject.Destroy(InventoryPlayerObject);

        var inventoryPlayerTemplate = Rules.RulesManager.Instance().GetByName<Rules.Object>("userCharacter", true);            

        InventoryPlayerObject = WorldObjectHelpers.SpawnObject(
            null,
            "InventoryPlayer",
            inventoryPlayerTemplate,
            Vector3.zero,
            Quaternion.identity);
        
        GameObject.DontDestroyOnLoad(InventoryPlayerObject);
        GameManager.Instance.SavedData.EquipInventoryPlayerFromPlayerData();
        InventoryPlayerObject.SetActive(false);
    }

	//Sets data depending on screen--------------------------
	public void SetCharacterData(string key, object data)
	{
		// Adds the key when it is absent and then overwrites it, so a repeated key keeps only the
		// latest value; null data is stored as a value.
		if (!characterData.ContainsKey(key))
		{
			characterData.Add(key, null);
		}
		characterData[key] = data;
	}

	public void ClearCharacterData()
	{
		characterData.Clear();
	}

	// Cooldowns
	public Cooldowns cooldowns = new Cooldowns();
	public class Cooldowns
	{
		/// <summary>
		/// Holds DateTime.MinValue until assigned.
		/// </summary>
		public System.DateTime campaignRefreshCooldown;
	}

    public void InitializeGameSideNotifications()
    {
        Singleton<NotificationManager>.Instance.RegisterAddNotificationsDelegate(BRADALINAddNotifications);
        Singleton<NotificationManager>.Instance.RegisterAddNotificationIDsDelegate(BRADALINAddNotificationIDs);
        Singleton<NotificationManager>.Instance.RegisterSaveNotificationIDsDelegate(BRADALINSaveNotificationIDs);
        //Clear all of our notifications and add back registered ones
        Singleton<NotificationManager>.Instance.CancellAllNotifications();
    }

    /// <summary>
    /// Rebuilds the scheduled notification set each time. It adds a 7 day reminder (604800
    /// seconds), a 2 day reminder (172800 seconds), one friend challenge reminder, an optional
    /// ticket refill notice and one notice per gear order still on its way. Every entry uses the
    /// localized game title.
    /// </summary>
    public void BRADALINAddNotifications(ref List<LocalNotificationData> NotificationList)
    {
        //Game title
        string GameTitle = LocManager.Instance.GetLocString("BRADALIN_id");

        //7 Day notification
        LocalNotificationData Data7 = new LocalNotificationData();
        int FromNow7 = 60 * 60 * 24 * 7;
        string Title7 = LocManager.Instance.GetLocString("7DayNotificationTitle");
        string Ticker7 = LocManager.Instance.GetLocString("7DayNotificationDesc");
        Data7.secondsFromNow = FromNow7;
        Data7.title = GameTitle;
        Data7.subtitle = Title7;
        Data7.tickerText = Ticker7;

        NotificationList.Add(Data7);

        //2 Day notification
        LocalNotificationData Data2 = new LocalNotificationData();
        int FromNow2 = 60 * 60 * 24 * 2;
        string Title2 = LocManager.Instance.GetLocString("2DayNotificationTitle");
        string Ticker2 = LocManager.Instance.GetLocString("2DayNotificationDesc");
        Data2.secondsFromNow = FromNow2;
        Data2.title = GameTitle;
        Data2.subtitle = Title2;
        Data2.tickerText = Ticker2;

        NotificationList.Add(Data2);

        //1 Day Friend Challenge notification
        bool IsOpenChallenges = false;
        // One open friend challenge is enough: the loop stops at the first and schedules the 8
        // hour (28800 second) play reminder. With none open, the 24 hour (86400 second) create
        // reminder is used instead.
        foreach (ChallengeData ChallengeData in BRADALINOnlineManager.BRADALINInstance.FriendChallenges)
        {
            if (ChallengeData.status == SocialWrapper.ChallengeStatus.Open)
            {
                IsOpenChallenges = true;
                break;
            }
        }

        if (IsOpenChallenges)
        {
            LocalNotificationData Data3 = new LocalNotificationData();
            int FromNow3 = 60 * 60 * 8;
            string Title3 = LocManager.Instance.GetLocString("PlayChallengesNotificationTitle");
            string Ticker3 = LocManager.Instance.GetLocString("PlayChallengesNotificationDesc");
            Data3.secondsFromNow = FromNow3;
            Data3.title = GameTitle;
            Data3.subtitle = Title3;
            Data3.tickerText = Ticker3;

            NotificationList.Add(Data3);
        }
        else
        {
            LocalNotificationData Data3 = new LocalNotificationData();
            int FromNow3 = 60 * 60 * 24;
            string Title3 = LocManager.Instance.GetLocString("CreateChallengesNotificationTitle");
            string Ticker3 = LocManager.Instance.GetLocString("CreateChallengesNotificationDesc");
            Data3.secondsFromNow = FromNow3;
            Data3.title = GameTitle;
            Data3.subtitle = Title3;
            Data3.tickerText = Ticker3;

            NotificationList.Add(Data3);
        }

        //Tickets Refilled notification
        if (GameManager.Instance.SavedData.PersistentPlayerData.ticketCount < GameManager.Instance.SavedData.PersistentPlayerData.maxTicketCount)
        {
            LocalNotificationData Data4 = new LocalNotificationData();

            List<Rules.GameTuningData> TuningObjects = Rules.RulesManager.Instance().GetAllOfType<Rules.GameTuningData>();
            // Only the first GameTuningData entry is read, and an empty list throws. The delay is
            // the number of missing tickets times the tick: a max of 5, a count of 2 and a tick of
            // 600 give 3 * 600 = 1800 seconds.
            int RegenRateTime = TuningObjects[0].gameplayData.ticketRegenerationTick;
            int TimeForRefill = (GameManager.Instance.SavedData.PersistentPlayerData.maxTicketCount - GameManager.Instance.SavedData.PersistentPlayerData.ticketCount) * RegenRateTime;
            string Title4 = LocManager.Instance.GetLocString("TicketsRefilledNotificationTitle");
            string Ticker4 = LocManager.Instance.GetLocString("TicketsRefilledNotificationDesc");
            Data4.secondsFromNow = TimeForRefill;
            Data4.title = GameTitle;
            Data4.subtitle = Title4;
            Data4.tickerText = Ticker4;

            NotificationList.Add(Data4);
        }

        //Incoming item notifications
        foreach (CommonInventoryManager.ItemStatus ItemData in GameManager.Instance.SavedData.PersistentPlayerData.inventory)
        {
            if (ItemData.state == (int)CommonInventoryManager.ItemState.Ordered)
            {
                LocalNotificationData Data5 = new LocalNotificationData();
                // Uses local time, and the cast drops the fraction, so 90.7 seconds left becomes
                // 90. Orders already due give 0 or less and get no notification.
                int TimeRemaingUntilDelivered = (int)(ItemData.TimeToDeliverEnd - System.DateTime.Now).TotalSeconds;
                if (TimeRemaingUntilDelivered > 0)
                {
                    string Title5 = LocManager.Instance.GetLocString("GearDeliveredNotificationTitle");
                    string Ticker5 = LocManager.Instance.GetLocString("GearDeliveredNotificationDesc");
                    Data5.secondsFromNow = TimeRemaingUntilDelivered;
                    Data5.title = GameTitle;
                    Data5.subtitle = Title5;
                    Data5.tickerText = Ticker5;

                    NotificationList.Add(Data5);
                }
            }
        }
    }

    /// <summary>
    /// Reads back the IDs saved by BRADALINSaveNotificationIDs, so "12|34" adds 12 and 34.
    /// Convert.ToInt32 throws FormatException on any non-numeric piece, including an empty one from
    /// a doubled or trailing pipe.
    /// </summary>
    public void BRADALINAddNotificationIDs(ref List<int> NotificationIDList)
    {
        if (!string.IsNullOrEmpty(GameManager.Instance.SavedData.PersistentPlayerData.localNotifications))
        {
            string[] IDArray = GameManager.Instance.SavedData.PersistentPlayerData.localNotifications.Split('|');

            foreach (string ID in IDArray)
            {
                int IDResult = Convert.ToInt32(ID);
                NotificationIDList.Add(IDResult);
            }
        }
    }

    /// <summary>
    /// Stores the IDs as one pipe-separated string and saves player data even when the list is
    /// empty. The first ID is removed from the caller's list: for [5, 9, 12] the stored string is
    /// "5|9|12" and the list is left as [9, 12].
    /// </summary>
    public void BRADALINSaveNotificationIDs(List<int> NotificationIDList)
    {
        GameManager.Instance.SavedData.PersistentPlayerData.localNotifications = string.Empty;

        if (NotificationIDList.Count > 0)
        {
            GameManager.Instance.SavedData.PersistentPlayerData.localNotifications = NotificationIDList[0].ToString();
            NotificationIDList.RemoveAt(0);

            foreach (int ID in NotificationIDList)
            {
                GameManager.Instance.SavedData.PersistentPlayerData.localNotifications += "|" + ID.ToString();
            }
        }

        GameManager.Instance.SavedData.SavePlayerData(true);
    }
}
