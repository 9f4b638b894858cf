/*
 * Drives a gameplay level's start-up and in-race controls from one scene singleton. Initialize
 * gathers scene references, boost data and unlockable objects, and each Update then advances a
 * frame-by-frame start-up state machine. That machine waits on the level manager, HUD, player and
 * ghost, opens the transition wipe and finally re-enables touch input. Once running, the class
 * pauses and resumes the game, tweens game speed, spends or buys restart, flow and rewind boosts,
 * and keeps their HUD counters current. Events go through the rules handles on this object and on
 * each player, and are mirrored to the tutorial manager when one exists.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rules;
using TalviNia;
using Tutorial;

public class SceneController : Singleton<SceneController>
{
    /// <summary>
    /// Start-up stages walked by InitializationUpdate. The declaration order is not the run order,
    /// which goes Start, level manager, HUD, scene controller, player setup, ghost load, transition
    /// wipe, enabling input, then Ready.
    /// </summary>
    public enum InitializationState
    {
        Start,
        WaitingForLevelManager,
        WaitingForHUD,
		WaitingForSceneController,
		WaitingForPlayerSetup,
        WaitingForTransitionWipe,
		WaitingForGhostLoad,
        EnablingInput,
        Ready,
    }

    /// <summary>
    /// Current start-up stage; OnApplicationPause ignores system pauses until this reaches Ready.
    /// </summary>
    private InitializationState m_initializationState = InitializationState.Start;

    private RulesHandle m_rulesHandle;
    public PopupUIManager popupUIManager;
    
    private PlayerHUD m_playerHud;
    private GameplayInputHandler m_playerInput;
    private GameplayLogicHandler m_gameplayLogicHandler;

    /// <summary>
    /// Gate helpers found once in Initialize and triggered together by OpenStartGates.
    /// </summary>
    private GateOpenHelper[] m_startGateAnims;

    /// <summary>
    /// Gear definitions for the three boosts, keyed by gear ID, supplying each boost's unlock level
    /// and premium price.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, Wargear> m_boostGear = null;
    /// <summary>
    /// Saved boost records, read under the keys "f", "rw" and "rs" by the flow, rewind and restart
    /// code respectively.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, PlayerData.Boost> m_boostCounts = null;
    private CampaignData m_campaignData;

    /// <summary>
    /// Copied from the race setup in Initialize; decides whether RefreshBoostIndicators shows the
    /// perfect-run counter or hides it.
    /// </summary>
    private bool UllrActive = false;

    /// <summary>
    /// True while the pause screen is shown; PauseGame uses this flag to choose between pausing and
    /// resuming.
    /// </summary>
    private bool pauseScreenUp = false;

    private LevelManager m_levelManager;

    #region Unlockable Support
    /// <summary>
    /// Inspector-set pairs linking an object to an unlock type, with flags for setting its active
    /// state once at Initialize (m_autoSetup) or every frame (m_update).
    /// </summary>
    public UnlockablesHandler.UnlockablePair[] m_unlockablePairs = new UnlockablesHandler.UnlockablePair[0];

    /// <summary>
    /// Objects grouped by unlock type, so Unlock, Lock and the per-frame sync can reach all objects
    /// of one type.
    /// </summary>
    private Dictionary<Tutorial.UnlockType, List<GameObject>> m_unlockableObjectsByID = new Dictionary<Tutorial.UnlockType, List<GameObject>>();
    /// <summary>
    /// Pair lookup by the object's instance ID, used to read each object's setup flags.
    /// </summary>
    private Dictionary<int, UnlockablesHandler.UnlockablePair> m_unlockPairsByObjectID = new Dictionary<int, UnlockablesHandler.UnlockablePair>();
    #endregion

    /// <summary>
    /// Must run before the state machine gets past its first stage, since later stages and all
    /// boost and pause code read the references set here. Each pair's object must be distinct,
    /// because Dictionary.Add throws on a repeated instance ID.
    /// </summary>
    public void Initialize()
    {
        for (int i = 0, count = m_unlockablePairs.Length; i < count; i++)
        {
            if (!m_unlockableObjectsByID.ContainsKey(m_unlockablePairs[i].m_unlockType))
            {
                m_unlockableObjectsByID.Add(m_unlockablePairs[i].m_unlockType, new List<GameObject>());
            }

            m_unlockPairsByObjectID.Add(m_unlockablePairs[i].m_object.GetInstanceID(), m_unlockablePairs[i]);

            m_unlockableObjectsByID[m_unlockablePairs[i].m_unlockType].Add(m_unlockablePairs[i].m_object);
        }

        // Normal touch input stays off through start-up; the EnablingInput stage turns it back on.
        EasyTouchInputReceiver.Instance.DisableInput(EasyTouchInputReceiver.InputType.NORMAL);

        m_levelManager = LevelManager.Instance;
        m_rulesHandle = gameObject.GetComponent<RulesHandle>();
        m_playerHud = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;
        m_gameplayLogicHandler = m_levelManager.MainPlayer.GetComponent<GameplayLogicHandler>();
        m_playerInput = m_levelManager.MainPlayer.GetComponent<GameplayInputHandler>();
        m_campaignData = GameManager.Instance.SavedData.CampaignData;

        m_startGateAnims = FindObjectsOfType(typeof(GateOpenHelper)) as GateOpenHelper[];
        // A completed level resets game speed to 1 and stops any running speed tween from taking
        // effect, through OnLevelCompleteEvent.
        m_levelManager.GetCallbacks<LevelManagerCallbacks>().OnLevelComplete += this.OnLevelCompleteEvent;

        m_campaignData = GameManager.Instance.SavedData.CampaignData;

        m_boostCounts = GameManager.Instance.SavedData.PersistentPlayerData.boosts;
        
        // The saved boosts must hold all three keys; a missing one makes the indexer throw
        // KeyNotFoundException.
        PlayerData.Boost flowBoost = m_boostCounts["f"];
        PlayerData.Boost rewindBoost = m_boostCounts["rw"];
        PlayerData.Boost restartBoost = m_boostCounts["rs"];

        // Two boosts sharing a gear ID would make Add throw, so each boost needs its own gear.
        m_boostGear = new Dictionary<string, Wargear>();
        m_boostGear.Add(rewindBoost.GearID, RulesManager.Instance().GetByName<Rules.Wargear>(rewindBoost.GearID, true));
        m_boostGear.Add(flowBoost.GearID, RulesManager.Instance().GetByName<Rules.Wargear>(flowBoost.GearID, true));
        m_boostGear.Add(restartBoost.GearID, RulesManager.Instance().GetByName<Rules.Wargear>(restartBoost.GearID, true));

        UllrActive = GameManager.Instance.SessionData.raceSetupData.usingUllr;

        // Only pairs marked m_autoSetup get their starting state here: shown if the tutorial
        // reports the type unlocked, hidden otherwise.
        if (TutorialManager.Exists)
        {
            foreach (UnlockType unlockType in m_unlockableObjectsByID.Keys)
            {
                if (m_unlockableObjectsByID.ContainsKey(unlockType))
                {
                    for (int i = 0, count = m_unlockableObjectsByID[unlockType].Count; i < count; i++)
                    {
                        if (m_unlockPairsByObjectID[m_unlockableObjectsByID[unlockType][i].GetInstanceID()].m_autoSetup)
                        {
                            m_unlockableObjectsByID[unlockType][i].SetActive(TutorialManager.Instance.IsUnlocked(unlockType.ToString()));
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Runs one start-up step, then re-syncs every m_update pair with the tutorial unlock state.
    /// Because this runs each frame, Lock or Unlock on an object flagged for updates is overridden
    /// on the next frame while a tutorial manager exists.
    /// </summary>
    void Update()
    {
        InitializationUpdate();

        if (TutorialManager.Exists)
        {
            foreach (UnlockType unlockType in m_unlockableObjectsByID.Keys)
            {
                if (m_unlockableObjectsByID.ContainsKey(unlockType))
                {
                    for (int i = 0, count = m_unlockableObjectsByID[unlockType].Count; i < count; i++)
                    {
                        if (m_unlockPairsByObjectID[m_unlockableObjectsByID[unlockType][i].GetInstanceID()].m_update)
                        {
                            m_unlockableObjectsByID[unlockType][i].SetActive(TutorialManager.Instance.IsUnlocked(unlockType.ToString()));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances at most one stage per frame, so start-up spans several frames even with nothing to
    /// wait on. Each stage that finishes broadcasts an event that rules and tutorials can react to.
    /// </summary>
    void InitializationUpdate()
    {
        switch (m_initializationState)
        {
            case InitializationState.Start:
                // Start only moves on, so the first frame after Initialize does no waiting work.
                m_initializationState = InitializationState.WaitingForLevelManager;
                break;
            case InitializationState.WaitingForLevelManager:
                // Reads the level manager reference cached in Initialize, so Initialize must
                // already have run.
                if (LevelManager.Exists && !m_levelManager.SettingUpLevel)
                {
                    m_initializationState = InitializationState.WaitingForHUD;
                    BroadcastGameEvent("level_manager_intitialized");
                }
                break;
            case InitializationState.WaitingForHUD:
                if (m_playerHud.IsReady)
                {
                    m_initializationState = InitializationState.WaitingForSceneController;
                    BroadcastGameEvent("hud_initialized");
                }
                break;
            case InitializationState.WaitingForSceneController:
            {
                // Runs without waiting. It puts the scene controller status on this object, with
                // this object as both source and target, announces the HUD to the main player and
                // fills the boost counters before moving on.
                Rules.Status controller = RulesManager.Instance().GetByName<Rules.Status>("sceneControllerStatus", true);
                m_rulesHandle.RulesMixin.AddStatus(controller, gameObject, gameObject, -1);
                BroadcastGameEvent("hud_active", m_levelManager.MainPlayer);
                RefreshBoostIndicators();
                m_initializationState = InitializationState.WaitingForPlayerSetup;
                BroadcastGameEvent("scenecontroller_initialized");
            }
            break;
            case InitializationState.WaitingForPlayerSetup:
            // Polls the main player's character manager each frame until it reports setup
            // complete.
            if (m_levelManager.MainPlayer.GetComponent<CharacterManager>().SetupComplete)
            {
                m_initializationState = InitializationState.WaitingForGhostLoad;
                BroadcastGameEvent("player_initialized");
            }
            break;
            case InitializationState.WaitingForGhostLoad:
            // The second entry in Players is taken as the ghost. An inactive ghost is passed over
            // silently. An active one is waited for until it carries a GhostController, and only
            // then is ghost_initialized sent. With a single player the stage is passed at once.
            if (m_levelManager.Players.Count > 1)
            {
                GameObject ghost = m_levelManager.Players[1];
                if (!ghost.activeInHierarchy)
                    m_initializationState = InitializationState.WaitingForTransitionWipe;
                else if (ghost.GetComponent<GhostController>() != null)
                {
                    m_initializationState = InitializationState.WaitingForTransitionWipe;
                    BroadcastGameEvent("ghost_initialized");
                }
            }
            else
            {
                m_initializationState = InitializationState.WaitingForTransitionWipe;
            }
            break;
            case InitializationState.WaitingForTransitionWipe:
            // Plays the entry wipe and brings back the automatic wipe triggers, which
            // AttemptRestart switches to manual before reloading the level.
            GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>().StartEnter();
            GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>().RestoreAutomaticWipeTriggers();
            m_initializationState = InitializationState.EnablingInput;
            break;
            case InitializationState.EnablingInput:
            // Input comes back before level_ready is sent, both in the same frame, so listeners to
            // level_ready see input already live.
            EasyTouchInputReceiver.Instance.EnableInput(EasyTouchInputReceiver.InputType.NORMAL);
            BroadcastGameEvent("input_enabled");
            m_initializationState = InitializationState.Ready;
            BroadcastGameEvent("level_ready");
            break;
            case InitializationState.Ready:
            break;
        }
    }

    /// <summary>
    /// Sends open_gate to all rules handles, with this object as target, before any gate animation
    /// starts.
    /// </summary>
    public void OpenStartGates()
    {
        BroadcastGameEvent("open_gate", gameObject);
        foreach (GateOpenHelper anim in m_startGateAnims)
        {
            anim.TriggerGate();
        }
    }

    /// <summary>
    /// While true, tween updates are applied to game speed. Clearing it lets pausing, level
    /// completion and quitting stop a running tween from having further effect without removing the
    /// tween.
    /// </summary>
    private bool m_adjustingGameSpeed = false;
    /// <summary>
    /// Game speed saved when pausing and restored when resuming.
    /// </summary>
    private float m_cachedGameSpeed;
    /// <summary>
    /// With time above zero, tweens game speed from its current value to the target through iTween,
    /// which calls UpdateAdjustGameSpeed on this object at each step. For example,
    /// AdjustGameSpeed(0.5f) from speed 1 passes through values down to 0.5 over 0.2 seconds. With
    /// zero or negative time the speed is set at once and any running tween is muted.
    /// </summary>
    public void AdjustGameSpeed(float to, float time = 0.2f)
    {
        if (time > 0)
        {
            Hashtable tweenArgs = new Hashtable();
            tweenArgs.Add("from", GameManager.Instance.GameSpeed);
            tweenArgs.Add("to", to);
            tweenArgs.Add("time", time);
            tweenArgs.Add("onupdatetarget", gameObject);
            tweenArgs.Add("onupdate", "UpdateAdjustGameSpeed");
            iTween.ValueTo(Singleton<SceneController>.Instance.gameObject, tweenArgs);

            m_adjustingGameSpeed = true;
        }
        else
        {
            GameManager.Instance.GameSpeed = to;
            m_adjustingGameSpeed = false;
        }
    }

    /// <summary>
    /// Tween callback; ignores values once m_adjustingGameSpeed has been cleared.
    /// </summary>
    public void UpdateAdjustGameSpeed(float val)
    {
        if (m_adjustingGameSpeed)
        {
            GameManager.Instance.GameSpeed = val;
        }
    }

    private void OnLevelCompleteEvent()
    {
        GameManager.Instance.GameSpeed = 1.0f;
        m_adjustingGameSpeed = false;
    }

    /// <summary>
    /// Opens the pause screen when the app is sent to the background mid-race. It acts only after
    /// start-up is Ready, only on the pausing call rather than on resume, and only when not already
    /// paused. The main player must also have an "active" status while either out of race
    /// preparation or in its countdown.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (m_initializationState == InitializationState.Ready)
        {
            if (!pauseScreenUp && pause)
            {
                GameObject player = m_levelManager.MainPlayer;
                if (player != null)
                {
                    RulesHandle rulesHandle = player.GetComponent<RulesHandle>();
                    if (rulesHandle != null)
                    {
                        List<StatusInstance> activeStatuses = new List<StatusInstance>();
                        // All three checks share one list; only the returned flags are used here.
                        bool inPrepPhase = rulesHandle.RulesMixin.HasStatusWithTag("gamePrep", ref activeStatuses);
                        bool inCountdown = rulesHandle.RulesMixin.HasStatusWithTag("countdown", ref activeStatuses);
                        bool inRace = rulesHandle.RulesMixin.HasStatusWithTag("active", ref activeStatuses);
                        if (inRace)
                        {
                            if (!inPrepPhase || (inPrepPhase && inCountdown))
                            {
                                PauseGame();

                                // Probably not the best way to do this, but it looks really weird to see the pause
                                // screen without the usual UI being there too.
                                GameObject pauseButton = GameObject.Find("Pause Button");
                                if (pauseButton != null)
                                {
                                    ButtonSetWindowsVisibility buttonVis = pauseButton.GetComponent<ButtonSetWindowsVisibility>();
                                    if (buttonVis != null)
                                    {
                                        // Replays the pause button's press so the pause window
                                        // appears with its usual UI, and sets the flag again.
                                        buttonVis.ButtonPress(gameObject);
                                        pauseScreenUp = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Swaps between the quality levels named "Beautiful" and "Fastest", updating the HUD label and
	/// camera far clip. Beautiful goes to Fastest with label SQ and clip 100; Fastest goes to
	/// Beautiful with label HQ and clip 400. Any other current level logs an error and still
	/// switches to Beautiful, leaving label and clip unchanged.
	/// </summary>
	public void ToggleQuality()
	{
		int qualitySetting = QualitySettings.GetQualityLevel();
		string nextQuality = "Beautiful";
		
        if(QualitySettings.names[qualitySetting].Equals("Beautiful"))
		{
			nextQuality = "Fastest";
			m_playerHud.GetElement("Label_temp_quality").GetComponent<UILabel>().text = "SQ";
            m_levelManager.GameplayCamera.camera.farClipPlane = 100.0f;
		}
		else if(QualitySettings.names[qualitySetting].Equals("Fastest"))
		{
			nextQuality = "Beautiful";
			m_playerHud.GetElement("Label_temp_quality").GetComponent<UILabel>().text = "HQ";
            m_levelManager.GameplayCamera.camera.farClipPlane = 400.0f;
		}
		else
		{
			Debug.LogError("Why is quality setting not 0 or 5");
		}
				
		// Finds the index of the target name; if no level has that name, nothing changes. The
		// false argument tells Unity to skip its expensive quality changes.
		for (int i = 0; i < QualitySettings.names.Length; i++)
		{
            if(QualitySettings.names[i] == nextQuality)
			{
				QualitySettings.SetQualityLevel(i, false);
				break;
			}
		}
	}
	
	/// <summary>
	/// Looks up the popup rule named inGameOptions and runs it.
	/// </summary>
	public void ShowIngameOptions()
	{
        Rules.Popup popup = RulesManager.Instance().GetByName<Rules.Popup>("inGameOptions", true);
        popup.Execute();
	}

    /// <summary>
    /// Toggles pause, and does nothing while the HUD's pause button is inactive.
    /// </summary>
    public void PauseGame()
    {
        if (!m_playerHud.GetElement("Pause Button").activeSelf)
            return;

        // Resuming turns input back on, restores the cached speed and clears the cache to 0, then
        // returns the camera to its previous policy.
        if (pauseScreenUp)
        {
            BroadcastGameEvent("unpaused");
            m_playerInput.enabled = true;
            GameManager.Instance.GameSpeed = m_cachedGameSpeed;
            m_cachedGameSpeed = 0.0f;
            m_adjustingGameSpeed = false;
            m_levelManager.GameplayCamera.SwitchToPreviousCameraPolicy(m_levelManager.MainPlayer);

            // For the Ski and Environment audio categories, a volume above zero snaps to 1 and any
            // other volume stays at 0; a missing category is skipped.
            AudioCategory envCategory = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Ski");
            if (envCategory != null)
            {
                if (envCategory.Volume > 0.0f)
                {
                    envCategory.Volume = 1.0f;
                }
                else
                {
                    envCategory.Volume = 0.0f;
                }
            }
            envCategory = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Environment");
            if (envCategory != null)
            {
                if (envCategory.Volume > 0.0f)
                {
                    envCategory.Volume = 1.0f;
                }
                else
                {
                    envCategory.Volume = 0.0f;
                }
            }

            pauseScreenUp = false;
        }
        else
        {
            // Pausing caches the speed, sets it to 0, mutes any tween and switches the camera to
            // the pauseCam policy when that policy exists. An exception from that switch is
            // logged, so the pause still completes.
            BroadcastGameEvent("paused");
            m_playerInput.enabled = false;
            m_cachedGameSpeed = GameManager.Instance.GameSpeed;
            GameManager.Instance.GameSpeed = 0.0f;
            pauseScreenUp = true;
            m_adjustingGameSpeed = false;

            CameraPolicy pausePolicy = RulesManager.Instance().GetByName<CameraPolicy>("pauseCam", true);
            if (pausePolicy != null)
            {
                try
                {
                    m_levelManager.GameplayCamera.SwitchToCameraPolicy(pausePolicy, m_levelManager.MainPlayer);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
            }
        }
        // Runs after both pausing and resuming, so the restart control reflects current stock and
        // funds.
        SetRestartButtonStatus();
    }
    
    /// <summary>
    /// The debug flag unlocks every boost. Otherwise a boost unlocks once campaign progress reaches
    /// its gear level: progress 3 against level 4 is locked, while progress 4 is unlocked.
    /// </summary>
    private bool IsBoostUnlocked(PlayerData.Boost boost)
    {
        
        if (GameManager.Instance.Debug.debugAllBoostsUnocked)
            return true;
        
        if ((m_campaignData.myCampaignProgress < m_boostGear[boost.GearID].level))
            return false;
        
        return true;
    }

    #region Market Stuff
    /// <summary>
    /// Always writes the restart count and price to the HUD. The price label shows only when the
    /// boost is unlocked, none are in stock and one can be bought. For example, count 0 with enough
    /// premium currency shows the price, while count 2 hides it.
    /// </summary>
    private void SetRestartButtonStatus()
    {
        //Only for race prep.
        PlayerData.Boost restartBoost = m_boostCounts["rs"];
        int count = restartBoost.Num;
        bool hideIt = true;
        bool showPrices = false;
        //Check to see if affordable:
        if (count > 0 && IsBoostUnlocked(restartBoost))
        {
            hideIt = false;
            showPrices = false;
        }
        else if (AttemptInGamePurchase(restartBoost, false) && IsBoostUnlocked(restartBoost))
        {
            //show buy option.
            hideIt = false;
            showPrices = true;
        }
        //Set Number.
        GameObject obj = m_playerHud.GetElement("Label_num_restarts");
        UILabel restartLabel = obj.GetComponent<UILabel>();
        restartLabel.text = count.ToString();
        //Set Cost.
        obj = m_playerHud.GetElement("Label_restart_cost");
        UILabel costLabel = obj.GetComponent<UILabel>();
        // The price comes from the gear and is written even when the label ends up disabled.
        costLabel.text = m_boostGear[restartBoost.GearID].premiumprice.ToString();
        
        if (!hideIt)
        {
            costLabel.enabled = showPrices;            
        }
        else
        {
            costLabel.enabled = false;
        }
    }
    #endregion Market Stuff

    /// <summary>
    /// Calls PauseGame, which flips the pause state, then forces speed back to 1. For Challenge
    /// races, the equipment saved in the persistent inventory is put back on the session's
    /// inventory object before the scene changes to campaign_screen.
    /// </summary>
    public void QuitLevel()
    {
        PauseGame();
        GameManager.Instance.GameSpeed = 1.0f;
        m_adjustingGameSpeed = false;
        if (GameManager.Instance.SessionData.raceSetupData.type == SessionData.RaceSetupData.RaceType.Challenge)
        {
            List<string> savedList = CommonInventoryManager.ExtractListOfEquippedGear(GameManager.Instance.SavedData.PersistentPlayerData.inventory);
            WargearManager gm = GameManager.Instance.SessionData.InventoryPlayerObject.GetComponent<WargearManager>();
            gm.EquipWargear(savedList);
        }
        BroadcastGameEvent("quit_level");
        Singleton<Audio.AudioManager>.Instance.StopAllSoundAlters();
        GameManager.Instance.TransitionScene("campaign_screen", false);
    }
    
    /// <summary>
    /// Check that the boost can be aquired, either in game or not, and if so complete the tranction.
    /// </summary>
    /// <param name="boost">The boost in question</param>
    /// <param name="completeIfPossible">If true, then transaction will be completed in the database.</param>
    /// <returns>True if can buy. False if not</returns>
    public bool AttemptInGamePurchase(PlayerData.Boost boost, bool completeIfPossible)
    {
        // Builds a cost record holding the gear's premium price and checks it against the player's
        // currency. The cost is charged only when completeIfPossible is true, so passing false
        // gives a pure affordability test, as the HUD refreshes do.
        Wargear boostGear = m_boostGear[boost.GearID];
        int boostCost = boostGear.premiumprice;
        Rules.KeyValueData keyVal = new Rules.KeyValueData("cost", "type");
        GameLogicFunctions.AppendPremiumCurrencyToKeyValueData(ref keyVal, boostCost);
        
        System.Collections.Generic.List<GameLogicFunctions.CostFailType> boostFailures = null;
        
        if (GameLogicFunctions.CostCheck(keyVal, out boostFailures))
        {
            if (completeIfPossible)
            {
                GameLogicFunctions.ApplyCosts(keyVal);
            }        
            return true;
        }
        else 
        {
            return false;
        }
    }

    /// <summary>
    /// Used by the restart button.
    /// </summary>
    public void AttemptRestart()
    {
        PlayerData.Boost boost = m_boostCounts["rs"];
        bool didBoost = AttemptBoost(boost);

        // A successful restart marks the race setup as a restart, flips pause, mutes tweens and
        // stops audio alters. It then sets the wipe to a manual enter trigger, counts the restart
        // and reloads prototype_level at normal speed.
        if (didBoost)
        {
            GameManager.Instance.SessionData.raceSetupData.usingRestart = true;
            PauseGame();
            m_adjustingGameSpeed = false;
            Singleton<Audio.AudioManager>.Instance.StopAllSoundAlters();
            GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>().UseManualStartEnterTrigger();
            ++GameManager.Instance.SessionData.raceSessionData.restartsUsed;
            GameManager.Instance.TransitionScene("prototype_level", false);
            GameManager.Instance.GameSpeed = 1.0f;
        }
    }

    /// <summary>
    /// Attempts to decrement the boost. If there is one, it does. If not, then it attempts to instantly buy one with premium currency, which also gets used.
    /// </summary>
    /// <param name="boost">The boost to check</param>
    /// <returns>True if can buy, false if not</returns>
    private bool AttemptBoost(PlayerData.Boost boost)
    {
        // A locked boost always fails, even with stock. Stock is spent first; only when it is
        // empty is one bought and used at once. For example, Num 0 with enough premium currency
        // succeeds here without changing Num.
        bool success = false;
        
        if (IsBoostUnlocked(boost))
        {
            if (boost.Num > 0)
            {
                boost.Num--;
                success = true;                        
            }
            else if (AttemptInGamePurchase(boost, true))
            {
                success = true;
            }
        }
        
        return success;
    }

    /// <summary>
    /// Used by the flow button.
    /// </summary>
    public void AttemptFlow()
    {
        // The attempt event goes out before the check, so listeners see failed attempts too. On
        // success the slowdown event goes only to this object's rules handle, targeted at the main
        // player, or at null when no level manager exists.
        BroadcastGameEvent("flow_attempted");
        PlayerData.Boost boost = m_boostCounts["f"];
        bool didBoost = AttemptBoost(boost);

        if (didBoost)
        {
            ++GameManager.Instance.SessionData.raceSessionData.flowsUsed;
            GameObject owner = LevelManager.Exists ? m_levelManager.MainPlayer : null;
            FireGameEvent("slowdown_activated", owner);
            RefreshBoostIndicators();
        }        
    }

    /// <summary>
    /// Used by the rewind button.
    /// </summary>
    public void AttemptRewind()
    {
        // Follows the same steps as AttemptFlow, using the rewind boost, its counter and its
        // events.
        BroadcastGameEvent("rewind_attempeted");
        PlayerData.Boost boost = m_boostCounts["rw"];
        bool didBoost = AttemptBoost(boost);

        if (didBoost)
        {
            ++GameManager.Instance.SessionData.raceSessionData.rewindsUsed;
            GameObject owner = LevelManager.Exists ? m_levelManager.MainPlayer : null;
            FireGameEvent("rewind_activated", owner);
            RefreshBoostIndicators();
        }
    }

    /// <summary>
    /// Called whenever you need to refresh the boost indicators on the HUD.
    /// </summary>
	public void RefreshBoostIndicators()
	{
        // The perfect-run counter shows only with Ullr active and at least one such boost left;
        // otherwise its element is hidden.
        if(UllrActive && m_gameplayLogicHandler.PerfectRunBoosts>0)
        {
            UILabel ullrNumber = m_playerHud.GetElement("Label_ullr_number").GetComponent<UILabel>();
            ullrNumber.text = m_gameplayLogicHandler.PerfectRunBoosts.ToString();
        }
        else
        {
            m_playerHud.HideElement("Ullr");
        }
        
        PlayerData.Boost flowBoost = m_boostCounts["f"];
        PlayerData.Boost rewindBoost = m_boostCounts["rw"];

        // Rewind and flow are handled alike. A locked boost hides its button. An unlocked one
        // shows its count, plus its price when stock is 0 and the player can afford one.
        if(!IsBoostUnlocked(rewindBoost))
        {
            m_playerHud.HideElement("Rewind Button");
        }
        else
        {
            if( (rewindBoost.Num == 0) && AttemptInGamePurchase(rewindBoost,false) )
            {
                m_playerHud.ShowElement("Rewind_cost");
                m_playerHud.GetElement("Label_rewind_cost").GetComponent<UILabel>().text = m_boostGear[rewindBoost.GearID].premiumprice.ToString();
            }
            else
            {
                m_playerHud.HideElement("Rewind_cost");
            }
            
            UILabel rewindNumber = m_playerHud.GetElement("Label_rewind_number").GetComponent<UILabel>();
            rewindNumber.text = rewindBoost.Num.ToString();
        }
        
        if(!IsBoostUnlocked(flowBoost))
        {
            m_playerHud.HideElement("Slowdown Button");
        }
        else
        {
            if( (flowBoost.Num == 0) && AttemptInGamePurchase(flowBoost,false) )
            {
                m_playerHud.ShowElement("Slowdown_cost");
                m_playerHud.GetElement("Label_slowdown_cost").GetComponent<UILabel>().text = m_boostGear[flowBoost.GearID].premiumprice.ToString();
            }
            else
            {
                m_playerHud.HideElement("Slowdown_cost");
            }
            
            UILabel flowNumber = m_playerHud.GetElement("Label_flow_number").GetComponent<UILabel>();
            flowNumber.text = flowBoost.Num.ToString();
        }
	}

	/// <summary>
    /// Closes the current gameplay popup.
	/// </summary>
    public void CloseGameplayPopup()
    {
		// Closes whichever popup is active; the overload below closes one by name.
		popupUIManager.CloseActivePopupDialog();
	}
    public void CloseGameplayPopup(string popupName)
    {
		popupUIManager.ClosePopupDialog(popupName);
	}

    /// <summary>
    /// Sends to this object's rules handle only, then to the tutorial; BroadcastGameEvent also
    /// reaches every player.
    /// </summary>
    public void FireGameEvent(string eventName)
    {
        m_rulesHandle.FireEvent(eventName);
        
        if (TutorialManager.Exists)
        {
            TutorialManager.Instance.SendEvent(eventName);
        }
    }
    
    /// <summary>
    /// The tutorial receives only the event name, not the target.
    /// </summary>
    public void FireGameEvent(string eventName, GameObject target)
    {
        m_rulesHandle.FireEvent(eventName, target);
        
        if (TutorialManager.Exists)
        {
            TutorialManager.Instance.SendEvent(eventName);
        }
    }

    /// <summary>
    /// Reaches this object's rules handle when it is set, then the rules handle on every player in
    /// the level, then the tutorial. Each player must carry a RulesHandle.
    /// </summary>
    public void BroadcastGameEvent(string eventName)
    {
        if (m_rulesHandle != null)
            m_rulesHandle.FireEvent(eventName);

        foreach (GameObject player in m_levelManager.Players)
            player.GetComponent<RulesHandle>().FireEvent(eventName);
        
        if (TutorialManager.Exists)
        {
            TutorialManager.Instance.SendEvent(eventName);
        }
    }

    /// <summary>
    /// Targeted variant; it expects m_rulesHandle to be set, since it fires on it directly.
    /// </summary>
    public void BroadcastGameEvent(string eventName, GameObject target)
    {
        m_rulesHandle.FireEvent(eventName, target);

        foreach (GameObject player in m_levelManager.Players)
            player.GetComponent<RulesHandle>().FireEvent(eventName, target);
        
        if (TutorialManager.Exists)
        {
            TutorialManager.Instance.SendEvent(eventName);
        }
    }
    /// <summary>
    /// Shows every m_autoSetup object of the given type; unknown types are ignored. An object also
    /// flagged m_update may be reset by the next Update.
    /// </summary>
    public void Unlock(UnlockType unlockType)
    {
        if (m_unlockableObjectsByID.ContainsKey(unlockType))
        {
            for (int i = 0, count = m_unlockableObjectsByID[unlockType].Count; i < count; i++)
            {
                if (m_unlockPairsByObjectID[m_unlockableObjectsByID[unlockType][i].GetInstanceID()].m_autoSetup)
                {
                    m_unlockableObjectsByID[unlockType][i].SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Mirror of Unlock, hiding the same objects.
    /// </summary>
    public void Lock(UnlockType unlockType)
    {
        if (m_unlockableObjectsByID.ContainsKey(unlockType))
        {
            for (int i = 0, count = m_unlockableObjectsByID[unlockType].Count; i < count; i++)
            {
                if (m_unlockPairsByObjectID[m_unlockableObjectsByID[unlockType][i].GetInstanceID()].m_autoSetup)
                {
                    m_unlockableObjectsByID[unlockType][i].SetActive(false);
                }
            }
        }
    }
}
