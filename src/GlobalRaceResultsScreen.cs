/*
 * Shows the player's result for a timed global challenge after a race. Start saves player data,
 * places and equips the inventory player model, and asks the online manager for the player's race
 * result; Update retries that request on a growing interval until the callback stores a result.
 * Once a result arrives, DisplayChallengeDetails fills the player's own row and the results
 * banner, then populates the leaderboard. The leaderboard manager calls LeaderBoardItemSetup for
 * each row, and the rank-1 row drives SetCurrentLeader, which shows a clone dressed in the
 * leader's ghost gear. Update also counts down to the challenge end, switching to final-hour mode
 * inside the last hour and leaving for the campaign screen after expiry.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System.IO;

public class GlobalRaceResultsScreen : ScreenContext
{
    /// <summary>
    /// Hidden in Start and in RestorePlayerGear; only SetCurrentLeader turns it back on, after a
    /// display model has been chosen.
    /// </summary>
    public GameObject m_characterRenderer;

    // Leaderboard
    public LeaderboardManager m_leaderboardManager;

    // Modules
    public ModuleContext m_titleModule;
    /// <summary>
    /// Holds the normal countdown label (EXPIRE_TIME) and the challenge name (CHALLENGE_NAME).
    /// </summary>
    public ModuleContext m_leaderboardModule;
    /// <summary>
    /// Activated by SetupFinalHour; its own EXPIRE_TIME label receives the countdown text once
    /// m_isFinalHour is true.
    /// </summary>
    public ModuleContext m_finalHourModule;

    //Interactables
    public CooldownWidget m_leaderboardRefreshButton;
    /// <summary>
    /// Configured and shown by DisplayResultsBanner; when null, the banner step is skipped with a
    /// log message.
    /// </summary>
    public GameObject m_ResultsBanner;

    public GameObject m_leaderboardContainer;

    /// <summary>
    /// Panel that mirrors the rank-1 row's name and score; it is hidden when the leader has no
    /// ghost data.
    /// </summary>
    public GameObject m_CurrentLeader;
    public Transform m_centerPoint;
    /// <summary>
    /// Start moves the inventory player to this transform's position and rotation.
    /// </summary>
    public Transform m_playerPosition;
    /// <summary>
    /// These three buttons are hidden by Update on the first frame after the challenge expires, so
    /// the player cannot leave mid-countdown.
    /// </summary>
    public GameObject m_backButton;
    public GameObject m_retryButton;
    public GameObject m_storeButton;

    public float m_medalDelay = 1.0f;
    /// <summary>
    /// Both strings stay empty until Start loads the localized text, after the possible
    /// SetupFinalHour call.
    /// </summary>
    private string CHALLENGE_EXPIRED_TEXT = string.Empty;
    private string TIMER_PREFIX_TEXT = string.Empty;
    /// <summary>
    /// The model whose animator currently drives the display: the player's own inventory object or
    /// the leader clone.
    /// </summary>
    private GameObject m_currentDisplayModel;
    /// <summary>
    /// Spawned once by SetCurrentLeader and reused on later calls; SetupFinalHour hides it when it
    /// switches back to the player's model.
    /// </summary>
    private GameObject m_clonedInventoryPlayer;

    //Animation
    private UIAnimationSequencer m_animationSequencer;

    private GlobalChallengeData m_globalChallengeData;
    /// <summary>
    /// Nullable; when it is null, Update skips the countdown and the expiry exit entirely.
    /// </summary>
    private System.DateTime? m_globalChallengeEndTime;
    private System.TimeSpan? m_timeRemaining;
    private UILabel m_timeRemainingLabel;
    /// <summary>
    /// Latches to true once the remaining time reaches zero and is never reset here.
    /// </summary>
    private bool m_ChallengeHasExpired = false;

    /// <summary>
    /// Once true it stays true. It decides which label shows the time, hides the player's rank, and
    /// makes the leaderboard use the saved cache.
    /// </summary>
    private bool m_isFinalHour = false;


    /// <summary>
    /// Stays null until RetrieveResultDataCallback parses an array result; becoming non-null stops
    /// the polling in Update.
    /// </summary>
    private GlobalChallengeRaceResultData m_globalChallengeRaceResultData = null;

    /// <summary>
    /// Polling stops once the retry interval reaches this value. Start sets both timer and counter
    /// to 5, so retries fire at about 5 s, 15 s, 30 s and 50 s (intervals 5, 10, 15, 20). After the
    /// fourth retry the counter equals 25, which fails the less-than test.
    /// </summary>
    private const float MAX_REFRESH_TIMER_VALUE = 25.0f;

    private float m_refreshTimer = 0.0f;
    private float m_refreshCounter = 0.0f;
    private const float m_refreshTimerIncrement = 5.0f;

    private UILabel m_finalHourTimeRemainingLabel;

    private List<ModuleContext> m_leaderboardItemContexts = new List<ModuleContext>();

    /// <summary>
    /// m_exitCountdown is negative while no exit is pending; expiry sets it to kExitTimer.
    /// </summary>
    private const float kExitTimer = 5.0f;
    private float m_exitCountdown = -1;

    public override void Start()
    {
        // Base setup runs first, so m_gameManager is available to the lines below.
        base.Start();

        //SAVE PLAYER DATA
        m_gameManager.SavedData.SavePlayerData();

        m_characterRenderer.SetActive(false);

        m_globalChallengeData = Singleton<GameManager>.Instance.SessionData.globalChallengeData;
        m_globalChallengeEndTime = Singleton<GameManager>.Instance.SessionData.globalChallengeEndTime;

        m_timeRemainingLabel = m_titleModule.GetElement("EXPIRE_TIME").GetComponent<UILabel>();

        m_finalHourTimeRemainingLabel = m_finalHourModule.GetElement<UILabel>("EXPIRE_TIME");

        // Example: an end time 45 minutes ahead gives 2700 s, which is at or under the 3600 s
        // threshold, so the screen opens in final-hour mode.
        m_timeRemaining = m_globalChallengeEndTime - System.DateTime.UtcNow;

        m_isFinalHour = m_timeRemaining.Value.TotalSeconds <= new System.TimeSpan(1,0,0).TotalSeconds || m_gameManager.Debug.debuGlobalRaceIsFinalHour;

        if (m_isFinalHour)
        {
            SetupFinalHour();
        }

        CHALLENGE_EXPIRED_TEXT = TalviNia.LocManager.Instance.GetLocString("challenge_has_ended_id");
        TIMER_PREFIX_TEXT = TalviNia.LocManager.Instance.GetLocString("ends_in_id");

        GameObject invPlayer = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject;
        invPlayer.SetActive(true);
        invPlayer.transform.position = m_playerPosition.position;
        invPlayer.transform.rotation = m_playerPosition.rotation;

        // The model is positioned first and then equipped from its wargear manager;
        // RestorePlayerGear later re-equips it from the saved inventory.
        GameLogicFunctions.EquipPlayerObjectFromWargearManager(invPlayer, true);

        PlayerPrefs.SetInt("dontUseDisplayGear", 1);

        PlayerBarModule playerBar = ModuleContext.GetModule<PlayerBarModule>("PlayerBar");
        playerBar.AutoPopulate();
        int oldLootCount = m_gameManager.SavedData.PersistentPlayerData.loot;
        int oldCoinsCount = m_gameManager.SavedData.PersistentPlayerData.premiumCurrency;
        
        playerBar.SetLootCount(oldLootCount, m_gameManager.SavedData.PersistentPlayerData.loot);
        playerBar.SetPremiumCount(oldCoinsCount, m_gameManager.SavedData.PersistentPlayerData.premiumCurrency);
        
        //
        //  Animation
        //
        m_animationSequencer = gameObject.AddComponent<UIAnimationSequencer>();

        if (m_globalChallengeData != null)
        {
            // First result request; Update keeps polling with the same call while no result has
            // been stored.
            BRADALINOnlineManager.BRADALINInstance.GetRaceResultsByPlayerID(m_globalChallengeData.challengeID, false, RetrieveResultDataCallback);
        }

        // The hooks are attached only when the leaderboard object is active. Otherwise no rows are
        // set up and no current leader is ever shown.
        if (m_leaderboardManager.gameObject.activeInHierarchy)
        {
            m_leaderboardManager.SetGlobalChallengeStatus(true);
            m_leaderboardManager.OnLeaderboardPopulated += OnLeaderboardPopulated;
            m_leaderboardManager.LeaderboardItemSetup += LeaderBoardItemSetup;
        }
        else
            Debug.LogError("World Challenge Results Screen Leaderboard Not Enabled!");

        // Reads the challenge name, so this step expects session challenge data to be present.
        PopulateWithGameData();

        if (m_leaderboardRefreshButton != null)
        {
            // A press on the refresh widget rebuilds the leaderboard through the same path used
            // after results arrive.
            m_leaderboardRefreshButton.OnAttemptInvoke += UpdateLeaderboardRequested;
        }

        // Arms the retry schedule described at MAX_REFRESH_TIMER_VALUE.
        m_refreshTimer = m_refreshTimerIncrement;
        m_refreshCounter = m_refreshTimer;
    }

    void SetupFinalHour()
    {
        // Switches to final-hour presentation: the final-hour module appears, the normal timer
        // label is blanked, manual refresh is hidden and the leaderboard lock is shown.
        m_finalHourModule.gameObject.SetActive(true);

        m_timeRemainingLabel.text = string.Empty;

        m_leaderboardRefreshButton.gameObject.SetActive(false);

        m_finalHourModule.SetElementActive("LEADERBOARD_LOCK",true);

        //Cache Current display model
        if (m_currentDisplayModel == null)
        {
            m_currentDisplayModel = m_gameManager.SessionData.InventoryPlayerObject;
            m_currentDisplayModel.SetActive(true);

            if (m_clonedInventoryPlayer != null)
                m_clonedInventoryPlayer.SetActive(false);
        }

        AnimationController animController = m_currentDisplayModel.GetComponent<AnimationController>();

        // Exactly one page input is forced true, so the animator shows the inventory pose rather
        // than the results pose.
        animController.ForceInput<bool>("InventoryPage", true);
        animController.ForceInput<bool>("LandingPage", false);
        animController.ForceInput<bool>("PreRacePage", false);
        animController.ForceInput<bool>("GlobalPreRacePage", false);
        animController.ForceInput<bool>("GlobalRaceResultsPage", false);
    }

    public override void Update()
    {
        base.Update();

        //Refresh data until results are returned
        if (m_globalChallengeRaceResultData == null && m_refreshCounter < MAX_REFRESH_TIMER_VALUE)
        {
            if (m_refreshCounter <= 0)
            {
                BRADALINOnlineManager.BRADALINInstance.GetRaceResultsByPlayerID(m_globalChallengeData.challengeID, false, RetrieveResultDataCallback);
                // Each retry lengthens the wait by 5 s before the counter is reset to the new
                // interval.
                m_refreshTimer += m_refreshTimerIncrement;
                m_refreshCounter = m_refreshTimer;
            }
            else
            {
                m_refreshCounter -= Time.deltaTime;
            }
        }

        if (m_globalChallengeEndTime != null)
        {
            if (m_ChallengeHasExpired == false)
            {
                // The value is recomputed from UtcNow each frame instead of being decremented, so
                // frame timing cannot make the countdown drift.
                m_timeRemaining = m_globalChallengeEndTime - System.DateTime.UtcNow;
                int hours = 0;
                int minutes = 0;
                int seconds = 0;
                int ms = 0;

                Utilities.TimeHelper.GetTimeFormat(m_timeRemaining.Value.TotalSeconds, out hours, out minutes, out seconds, out ms);

                // Hours, minutes and seconds are each padded to width 2 and joined with colons;
                // the ms part is not shown.
                string timeText = string.Empty;
                timeText += Utilities.StringHelper.PadIntegerInString(hours.ToString(), 2);
                timeText += ":";
                timeText += Utilities.StringHelper.PadIntegerInString(minutes.ToString(), 2);
                timeText += ":";
                timeText += Utilities.StringHelper.PadIntegerInString(seconds.ToString(), 2);

                // Handles crossing the one-hour mark while the screen is open. SetupFinalHour runs
                // once, and the flag is set so the label below goes to the final-hour module.
                if (!m_isFinalHour)
                {
                    if (m_timeRemaining.Value.TotalSeconds <= new System.TimeSpan(1, 0, 0).TotalSeconds || m_gameManager.Debug.debuGlobalRaceIsFinalHour)
                    {
                        SetupFinalHour();
                        m_isFinalHour = true;
                    }
                }
                SetTimeRemainingLabel(TIMER_PREFIX_TEXT + ": " + timeText);

                // The label was already written for this frame, so zero or negative time is shown
                // once before the expired text replaces it.
                if (m_timeRemaining.Value.TotalSeconds <= 0)
                {
                    m_ChallengeHasExpired = true;
                }
            }
            else
            {
                // A negative m_exitCountdown marks the first expired frame: the expired text is
                // shown, the exit timer starts and navigation is hidden.
                if (m_exitCountdown < 0)
                {
                    SetTimeRemainingLabel(CHALLENGE_EXPIRED_TEXT);

                    m_exitCountdown = kExitTimer;

                    NGUITools.SetActive(m_backButton, false);
                    NGUITools.SetActive(m_retryButton, false);
                    NGUITools.SetActive(m_storeButton, false);
                }
            }
        }

        // Example: once m_exitCountdown is set to 5, it drops by the frame time each frame, and
        // the frame where it reaches zero or below calls ReturnToCampaignScreen.
        if (m_exitCountdown > 0)
        {
            m_exitCountdown -= Time.deltaTime;
            if (m_exitCountdown <= 0)
            {
                ReturnToCampaignScreen();
            }
        }
    }

    void SetTimeRemainingLabel(string text)
    {
        // Writes to whichever label matches the current mode; a missing label is ignored.
        if (m_isFinalHour)
        {
            if (m_finalHourTimeRemainingLabel != null)
                m_finalHourTimeRemainingLabel.text = text;
        }
        else
        {
            if (m_timeRemainingLabel != null)
                m_timeRemainingLabel.text = text;
        }
    }

    void RetrieveResultDataCallback(object r, int error)
    {
        // On error the stored result stays null, so Update keeps polling on its schedule.
        if (error != 0 || r == null)
        {
            Debug.LogError("There was an error in the response : RetrieveResultDataCallback");
            return;
        }

        // Only an array of dictionaries is accepted; any other payload leaves the stored data as
        // it was.
        Dictionary<string, object>[] results = r as Dictionary<string, object>[];

        if (results != null)
        {
            List<Dictionary<string, object>> resultsList = new List<Dictionary<string, object>>(results);
            m_globalChallengeRaceResultData = new GlobalChallengeRaceResultData(resultsList);
        }

        // This also runs when an earlier result is still stored, so each successful callback
        // redraws the details and rebuilds the leaderboard.
        if (m_globalChallengeRaceResultData != null)
        {
            DisplayChallengeDetails();
        }        
    }

    void PopulateWithGameData()
    {
        m_titleModule.GetElement("CHALLENGE_NAME").GetComponent<UILabel>().text = m_globalChallengeData.challengeName.ToString();
    }

    void DisplayChallengeDetails()
    {
        // Fills the player's own row from the stored result, then the banner, then triggers the
        // leaderboard. Without the LEADERBOARD_SELF element the row and banner are skipped, but
        // the leaderboard update still runs.
        GameObject myResults = m_leaderboardModule.GetElement("LEADERBOARD_SELF");
        if (myResults != null && m_globalChallengeRaceResultData != null)
        {
            ModuleContext lbItem = myResults.GetComponent<ModuleContext>();

            UILabel rank = lbItem.GetElement("RANK").GetComponent<UILabel>();

            //HIDE for final hour
            rank.text = m_isFinalHour ? "---" : m_globalChallengeRaceResultData.position.ToString();

            UITexture avatar = lbItem.GetElement("AVATAR").GetComponent<UITexture>();
            OnlineUser user = BRADALINOnlineManager.BRADALINInstance.User;
            user.GetPicture(avatar);

            UILabel playerName = lbItem.GetElement("NAME").GetComponent<UILabel>();
            // Shows the online username when the online manager reports ONLINE, otherwise the
            // localized guest label in upper case.
            playerName.text =
                (Singleton<OnlineManager>.Instance.State == SocialWrapper.OnlineState.ONLINE) ?
                    Singleton<OnlineManager>.Instance.User.username :
                    TalviNia.LocManager.Instance.GetLocString("guest_id").ToUpper();

            UILabel timeText = lbItem.GetElement("SCORE").GetComponent<UILabel>();
            string scoreText = string.Empty;
            int hours, minutes, seconds, thousands = 0;
            // This overload also returns the formatted time string, which is used both for the row
            // and for the banner.
            Utilities.TimeHelper.GetTimeFormat(m_globalChallengeRaceResultData.time, out hours, out minutes, out seconds, out thousands, out scoreText);
            timeText.text = scoreText;

            // The player's own row shows no icons or prize, unlike the rows set up in
            // LeaderBoardItemSetup.
            lbItem.GetElement("ICONS").SetActive(false);
            lbItem.GetElement("PRIZE").SetActive(false);

            DisplayResultsBanner(scoreText);
        }
        else
        {
            Debug.LogError("\"SELF\" Leaderboard Item Not Found");
        }

        // The leaderboard is only filled after the player's result has arrived, from this call or
        // from the refresh button.
        if (m_leaderboardManager.gameObject.activeInHierarchy)
        {
            UpdateLeaderboardRequested();
        }
        else
        {
            Debug.LogError("The Race Results Screen Doesn't Have an Active Leaderboard Object");
        }
    }

    void UpdateLeaderboardRequested()
    {
        // Cleared first because LeaderBoardItemSetup adds one context for each row the manager
        // sets up.
        m_leaderboardItemContexts.Clear();

        GlobalChallengeLeaderboardPersistentData leaderboardData = m_gameManager.SavedData.globalLeaderboardData;

        //HACK, pretend like we have an up to date cache
        if (m_isFinalHour && leaderboardData.challengeID == m_globalChallengeData.challengeID && leaderboardData.leaderboardData.Count > 0)
        {
            List<LeaderboardManager.LeaderboardItem> itemList = new List<LeaderboardManager.LeaderboardItem>();

            //Generate LB entries using cached data
            for (int i = 0, count = leaderboardData.leaderboardData.Count; i < count; i++)
            {
                itemList.Add(new LeaderboardManager.LeaderboardItem(leaderboardData.leaderboardData[i]));
            }

            m_leaderboardManager.PopulateLeaderboard(itemList);
        }
        else
        {
            m_leaderboardManager.Refresh();
        }
    }

    void DisplayResultsBanner(string timeText)
    {
        if (m_ResultsBanner == null)
        {
            Debug.Log("Results Banner Object Is NULL");
            return;
        }

        ResultsBannerModule.BannerContext _context;
        // Three outcomes: expired shows the TimeExpired context with no text; a personal best
        // shows the time passed in; otherwise the lost-time score is formatted and shown.
        if (m_ChallengeHasExpired)
        {
            _context = ResultsBannerModule.BannerContext.TimeExpired;
            m_ResultsBanner.GetComponent<ResultsBannerModule>().SetBannerContext(_context);
            m_ResultsBanner.SetActive(true);
            return;
        }

        if (m_gameManager.SessionData.challengeScoreIsPersonalBest)
        {
            //PB.  Show Time Text
            _context = ResultsBannerModule.BannerContext.PersonalBest;
            m_ResultsBanner.GetComponent<ResultsBannerModule>().SetBannerContext(_context);
            m_ResultsBanner.GetComponent<ResultsBannerModule>().SetBannerText(timeText);
        }
        else
        {
            // Didn't beat.  Show lost time.
            _context = ResultsBannerModule.BannerContext.LoseTime;
            m_ResultsBanner.GetComponent<ResultsBannerModule>().SetBannerContext(_context);
                                                    
            int hours, minutes, seconds, thousands = 0;
            float inputScore = m_gameManager.SessionData.challengeRaceLostScore;
            // The timeText parameter is reused as the output, so the lost score replaces the
            // caller's race time on the banner.
            Utilities.TimeHelper.GetTimeFormat(inputScore, out hours, out minutes, out seconds, out thousands, out timeText);
            m_ResultsBanner.GetComponent<ResultsBannerModule>().SetBannerText(timeText);
        }
        
        m_ResultsBanner.SetActive(true);
    }

    public override void TransitionScreen(GameObject source)
    {
        // Gear is restored before the base transition runs.
        RestorePlayerGear();

        base.TransitionScreen(source);
    }

    public void ReturnToCampaignScreen()
    {
        RestorePlayerGear();
        // Clears the race type before loading the campaign scene. This path is also taken
        // automatically after expiry.
        Singleton<GameManager>.Instance.SessionData.raceSetupData.type = SessionData.RaceSetupData.RaceType.NoneSelected;
        m_gameManager.TransitionScene("campaign_screen", false);
    }

    public void RetryLevel()
    {
        RestorePlayerGear();
        m_gameManager.TransitionScene("global_pre_race_screen", false);
    }

    void RestorePlayerGear()
    {
        m_characterRenderer.SetActive(false);
        // Re-equips the session's inventory player with the gear marked as equipped in the saved
        // inventory. This is what every scene change here runs first.
        List<string> equippedGear = TalviNia.CommonInventoryManager.ExtractListOfEquippedGear(m_gameManager.SavedData.PersistentPlayerData.inventory);
        WargearManager warMan = m_gameManager.SessionData.InventoryPlayerObject.GetComponent<WargearManager>();
        warMan.EquipWargear(equippedGear);
    }

    //
    //  Animation
    //

    private float SetSpriteController(object data, GameObject target, float time)
    {
        SpriteController spriteCon = target.GetComponent<SpriteController>();
        // data must be a sprite name string; like the other handlers, the incoming time is
        // returned unchanged.
        spriteCon.SetSprite((string)data);

        return time;
    }

    private float ReplayTweens(object data, GameObject target, float time)
    {
        // Inactive children are included, and each tweener is reset and re-enabled so it plays
        // again from the start.
        UITweener[] tweeners = target.GetComponentsInChildren<UITweener>(true);
        for (int i = tweeners.Length - 1; i > -1; i--)
        {
            tweeners[i].Reset();
            tweeners[i].enabled = true;
        }

        return time;
    }

    private float RefreshLeaderboard(object data, GameObject target, float time)
    {
        LeaderboardManager lb = target.GetComponent<LeaderboardManager>();
        lb.Refresh();

        return time;
    }

    private float ShowLeaderboard(object data, GameObject target, float time)
    {
        return time;
    }

    private float FireRulesEvent(object data, GameObject target, float time)
    {
        // data is the rule event name; targets without a RulesObject are skipped silently.
        RulesObject rObj = target.GetComponent<RulesObject>();
        if (rObj != null)
        {
            m_rulesHandle.FireEventOnRuleList((string)data, rObj.ObjectDesc.ruleList);
        }

        return time;
    }

    private void TimeToBeatSequence(object data, GameObject target, float time)
    {
        FireScreenEvent("time_to_beat_sequence");
    }

    private void PrizeSequenceComplete(object data, GameObject target, float time)
    {
        FireScreenEvent("prize_sequence_complete");
    }

    private void MedalSequence(object data, GameObject target, float time)
    {
        // Unlike FireRulesEvent, this expects the target to carry a RulesObject.
        m_rulesHandle.FireEventOnRuleList("medal_sequence", target.GetComponent<RulesObject>().ObjectDesc.ruleList);
    }

    private void MedalSequenceComplete(object data, GameObject target, float time)
    {
        FireScreenEvent("medal_sequence_complete");
    }

    //
    //  Animation
    //

    #region leaderboard

    void OnLeaderboardPopulated()
    {
    }

    //Set up the current leader display
    void SetCurrentLeader(LeaderboardManager.LeaderboardItem leader)
    {
        // Copies the leader row's NAME and SCORE into the leader panel, swaps in the clone dressed
        // from the leader's ghost data, and sets the display model's animation inputs. It ends by
        // showing the character renderer.
        if (m_CurrentLeader == null)
        {
            Debug.Log("The Current Leader Object Is NULL");
            return;
        }

        ModuleContext LeaderModuleContext = m_CurrentLeader.GetComponent<ModuleContext>();

        if (LeaderModuleContext == null)
        {
            Debug.Log("The Current Leader Object Does Not Have a ModuleContext");
            return;
        }

        //RESULTS
        LeaderModuleContext.GetElement("NAME").GetComponent<UILabel>().text = leader.itemGo.GetComponent<ModuleContext>().GetElement("NAME").GetComponent<UILabel>().text;
        LeaderModuleContext.GetElement("SCORE").GetComponent<UILabel>().text = leader.itemGo.GetComponent<ModuleContext>().GetElement("SCORE").GetComponent<UILabel>().text;

        //MODEL
        GameObject model = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject;

        if (m_clonedInventoryPlayer == null)
        {
            // Spawned from the same object definition as the inventory player and at its
            // transform, so the clone stands where the player's model stood.
            m_clonedInventoryPlayer = Utilities.WorldObjectHelpers.SpawnObject(null, "Mannekin", model.GetComponent<ObjectDescription>().ObjectDefinitionReference, model.transform.position, model.transform.rotation);
        }

        m_clonedInventoryPlayer.gameObject.SetActive(true);
        // The clone replaces the player's model on screen until the no-ghost branch below reverts
        // it.
        model.gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(leader.rawGhostData))
        {              
            try
            {
                JsonReader jsonReader = new JsonReader(new StringReader(leader.rawGhostData));
                Dictionary<string, object> test = jsonReader.Deserialize() as Dictionary<string, object>;
                if (test != null)
                {
                    // The ghost JSON is expected to be shaped as saveObject then GhostGear, a
                    // string array. A missing key throws KeyNotFoundException, which the catch
                    // logs while the clone keeps its previous gear.
                    string[] test1 = ((test["saveObject"] as Dictionary<string, object>)["GhostGear"]) as string[];       
                    WargearManager warMan = m_clonedInventoryPlayer.GetComponent<WargearManager>();
                    // Equipment is cleared first so gear from an earlier leader does not remain.
                    warMan.ClearEquipment();
                    warMan.EquipWargear(test1);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("There was a problem deserializing ghost " + e.ToString());
            }
        }
        else
        {
            //IF there is no ghost data, there is no model to display, therefore close the display.
            //Resettings occur below.
            Debug.Log("Can't Equip Current Leader Model Because There is No Ghost Data");
            m_clonedInventoryPlayer.gameObject.SetActive(false);
            model.gameObject.SetActive(true);
            m_CurrentLeader.gameObject.SetActive(false);
        }

        AnimationController _animController = null;
        // The display model is chosen by which object ended up active. In final hour the inventory
        // pose is used, otherwise the results pose.
        if (m_clonedInventoryPlayer.gameObject.activeInHierarchy)
        {
            m_currentDisplayModel = m_clonedInventoryPlayer;
            _animController = m_clonedInventoryPlayer.GetComponent<AnimationController>();
        }
        else if (model.gameObject.activeInHierarchy)
        {
            m_currentDisplayModel = model;
            _animController = model.GetComponent<AnimationController>();
        }
        else
        {
            Debug.LogError("Both Inventory Player Models Are Inactive!");
        }

        if (_animController != null)
        {
            _animController.ForceInput<bool>("LandingPage", false);
            _animController.ForceInput<bool>("PreRacePage", false);
            _animController.ForceInput<bool>("GlobalPreRacePage", false);

            if (m_isFinalHour)
            {
                _animController.ForceInput<bool>("InventoryPage", true);
                _animController.ForceInput<bool>("GlobalRaceResultsPage", false);
            }
            else
            {
                _animController.ForceInput<bool>("InventoryPage", false);
                _animController.ForceInput<bool>("GlobalRaceResultsPage", true);
            }
        }

        m_characterRenderer.SetActive(true);
    }

    //Set up the leaderboard item
    public void LeaderBoardItemSetup(LeaderboardManager.LeaderboardItem item)
    {
        // Runs once per row the leaderboard manager sets up; rows without a ModuleContext are
        // ignored.
        ModuleContext itemModuleContext = item.itemGo.GetComponent<ModuleContext>();
        if (itemModuleContext == null)
        {
            return;
        }

        // The leader is detected by the RANK label text being exactly "1", so two rows showing "1"
        // would each call SetCurrentLeader and the later one wins.
        if (itemModuleContext.GetElement("RANK").GetComponent<UILabel>().text == "1")
        {
            SetCurrentLeader(item);
        }

        itemModuleContext.GetElement("GHOST").SetActive(false);


        itemModuleContext.TrySetElementActive("MEDAL", true);
        itemModuleContext.GetSpriteController("MEDAL").SetSprite("GLOBAL");

        // The prize is hidden first so a reused row does not keep an old prize.
        itemModuleContext.TrySetElementActive("PRIZE", false);
            
        foreach (GlobalChallengeData.GlobalChallengeReward reward in m_gameManager.SessionData.globalChallengeData.rewards)
        {
            // Reward ranges are inclusive and the first match wins. Example: with ranges 1–3 and
            // 4–10, position 4 gets the second reward.
            if (item.position >= reward.startPosition && item.position <= reward.endPosition)
            {
                itemModuleContext.TrySetElementActive("PRIZE", true);
                itemModuleContext.GetSpriteController("PRIZE_ICON").SetSprite(reward.itemName);
                itemModuleContext.GetElement<UILabel>("PRIZE_COUNT").text = reward.itemQuantity.ToString();
                break;
            }
        }

        m_leaderboardItemContexts.Add(itemModuleContext);
    }

    #endregion
}
