/*
 * Grades a character's timed actions (start, jump, lunge, start boost, turn entry and exit) and
 * logs them as level events, then turns each grade into a speed change, rule events, animation and
 * popups. Prep handlers run first and store how early the input came, keyed by the event node's
 * ID. The matching action handler retrieves that record, normalizes the stored offset against a
 * tuning range, and asks GameplayTuningManager for penalty, score, popup and post-action state.
 * PerfectRunBoosts and tutorial mode let a poor or missing grade be replaced by a top one.
 * Checkpoint events logged along the way let RewindToCheckpoint relocate the character, restore
 * speed and time, and drop later events.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class GameplayLogicHandler : MonoBehaviour
{
    private MovementController  m_movementController;
    private LevelEventTracker   m_levelEventTracker;
    private SpeedModel          m_speedModel;
    private PlayerHUD           m_playerHUD;
    private RulesHandle         m_rulesHandle;
    /// <summary>
    /// Always taken from the main player in Start, so every character using this handler stamps its
    /// input events and checkpoints with the main player's time score.
    /// </summary>
    private GameplayStatTracker m_gameplayStatTracker; 
    /// <summary>
    /// Set only on the main player: the first other entry in LevelManager's Players. Its
    /// GhostController is paused and resumed on rewind.
    /// </summary>
    private MovementController  m_ghostMovementController;
    private GearTracker         m_gearTracker;

    /// <summary>
    /// Count of grade overrides left; each SummonUllr outside tutorial mode spends one. While above
    /// zero, a missing jump or lunge prep record is synthesized instead of taking the missed
    /// penalty.
    /// </summary>
    public int PerfectRunBoosts = 0;
    /// <summary>
    /// Set when a turn entry is overridden, pinning the turn's remaining grades to the window
    /// middle (0.5). Only the Exit segment of HandleTurn clears it.
    /// </summary>
    private bool m_perfectTurnActive = false;
    /// <summary>
    /// Main player only: remembers whether the last turn entry showed feedback_perfect, so a
    /// perfect exit can show the kicker popup instead.
    /// </summary>
    private bool m_turnStartPerfect = false;
    /// <summary>
    /// When true, CanSummonUllr always passes and SummonUllr spends no boosts.
    /// </summary>
    private bool m_tutorialMode = false;
     
    // handle pro jump logic
    private GameplayLogic.ProJumpLogic m_proJumpLogicHandlerObject;

    public void Start ()
    {
        // ProJumpLogic receives this character's GameObject; HandleProJump forwards events to it.
        m_proJumpLogicHandlerObject = new GameplayLogic.ProJumpLogic(gameObject);     

        m_movementController = gameObject.GetComponent<MovementController>();
        m_levelEventTracker = gameObject.GetComponent<LevelEventTracker>();
        m_speedModel = gameObject.GetComponent<SpeedModel>();
        // HUD and ghost stay null for characters other than the main player, which is how
        // DisplayPopup knows to show nothing for them.
        m_playerHUD = null;
        m_ghostMovementController = null;

        {
            if (Singleton<LevelManager>.Instance.MainPlayer == gameObject)
            {
                // only for player 1
                // setup separate hud for player (left bottom sector
                 m_playerHUD = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;

                // setup ghost movement controller
                if (Singleton<LevelManager>.Instance.Players.Count > 2)
                {
                    // Only logs; the loop below still takes the first other player it meets.
                    Debug.LogError("Why are there more than 2 players in the scene? ");
                }

                // The break keeps the ghost as the first non-self player in list order.
                foreach (GameObject player in Singleton<LevelManager>.Instance.Players)
                {
                    if (player != gameObject)
                    {
                        m_ghostMovementController = player.GetComponent<MovementController>();
                        break;
                    }
                }
            }
        }

        // get rules handle
        m_rulesHandle = gameObject.GetComponent<RulesHandle>();

        // get gameplay stat tracker
        m_gameplayStatTracker = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<GameplayStatTracker>();

        // get gear tracker
        m_gearTracker = gameObject.GetComponent<GearTracker>();
    }

    /// <summary>
    /// Executes the popup and optional hint only when this character found a HUD in Start, that is
    /// the main player; a null popup or hint is skipped on its own.
    /// </summary>
    public void DisplayPopup(Rules.Popup popup, Rules.Popup hint = null)
    {
        if (m_playerHUD != null)
        {
            if(popup != null)popup.Execute();
            if(hint != null)hint.Execute();
        }

    }

    /// <summary>
    /// Returns the EventNode on the trigger object, or logs and returns null; callers read
    /// node.m_ID right after, so they expect a valid node.
    /// </summary>
    public EventNode FetchEventNode(GameObject jumpObj)
    {
        EventNode node = jumpObj.GetComponent<EventNode>();

        if (node == null)
        {
            Debug.LogError(jumpObj + " is not a valid event node ");
            return null;
        }
        return node;
    }

    /// <summary>
    /// Logs a player input as its own level event at the current travelled distance. The ID joins
    /// the input name with the frame number, so the same input in two frames gets distinct IDs,
    /// e.g. OTFA at frame 1200 gives iOTFA_1200. Metadata holds speed and time score rounded to
    /// three places and the position along the current spline path.
    /// </summary>
    public void AddInputLevelEvent(string eventName)
    {
        string ID = "i" + eventName + "_" + Time.frameCount;
        float progress = m_movementController.TotalDistanceTravelled;
        Dictionary<string, object> metaData = new Dictionary<string, object>();
        metaData.Add("IE", eventName);
        metaData.Add("SMCS", Utilities.MathHelper.FormatToDecimalPlace(m_speedModel.GetCurrentSpeed(), 3));
        metaData.Add("CT", Utilities.MathHelper.FormatToDecimalPlace(m_gameplayStatTracker.GetTimeScore(),3));
        // Distance into the current scene node, e.g. 530 travelled with the node starting at 500
        // gives 30, which SplinePath turns into a percentage.
        float distFromPrepForJump = m_movementController.TotalDistanceTravelled - m_movementController.m_sceneNode.DistanceValue;
        metaData.Add("CSP", Utilities.MathHelper.FormatToDecimalPlace(m_movementController.SplinePath.GetPercentage(distFromPrepForJump), 3));

        m_levelEventTracker.AddLevelEvent(ID, progress, metaData);
    }

    public void AddGameLevelEvent(string ID, float progress, Dictionary<string, object> metaData)
    {
        m_levelEventTracker.AddLevelEvent(ID, progress, metaData);
    }

    /// <summary>
    /// Records how early the prep input came: offset is node distance minus current distance, e.g.
    /// a node at 250 with the character at 244 gives 6. It logs the raw input, then a game event
    /// keyed by the node ID with the offset under JPE; HandleJump retrieves that same ID to grade
    /// the jump, so this must run first.
    /// </summary>
    public void HandlePrepForJump(GameObject jumpObj )
    {
        EventNode node = FetchEventNode(jumpObj);

        float distanceOfNode = Singleton<LevelManager>.Instance.GetDistOfEventNode(node);
        float currentDist = m_movementController.TotalDistanceTravelled;

        float offset = distanceOfNode - currentDist;

        AddInputLevelEvent("OTFA");
        Dictionary<string, object> metaData = new Dictionary<string, object>();
        metaData.Add("JPE", offset);
        AddGameLevelEvent(node.m_ID.ToString(), distanceOfNode, metaData);
    }

    /// <summary>
    /// Same pattern with the offset under LPE; HandleLunge only checks that the record exists and
    /// does not read the offset.
    /// </summary>
    public void HandlePrepForLunge(GameObject jumpObj)
    {
        EventNode node = FetchEventNode(jumpObj);

        float distanceOfNode = Singleton<LevelManager>.Instance.GetDistOfEventNode(node);
        float currentDist = m_movementController.TotalDistanceTravelled;

        float offset = distanceOfNode - currentDist;

        AddInputLevelEvent("OTFA");
        Dictionary<string, object> metaData = new Dictionary<string, object>();
        metaData.Add("LPE", offset);
        AddGameLevelEvent(node.m_ID.ToString(), distanceOfNode, metaData);
    }

    /// <summary>
    /// Same pattern with the offset under SBPE, which HandleStartBoost reads and grades.
    /// </summary>
    public void HandlePrepForStartBoost(GameObject jumpObj)
    {
        EventNode node = FetchEventNode(jumpObj);

        float distanceOfNode = Singleton<LevelManager>.Instance.GetDistOfEventNode(node);
        float currentDist = m_movementController.TotalDistanceTravelled;

        float offset = distanceOfNode - currentDist;

        AddInputLevelEvent("OTFA");
        Dictionary<string, object> metaData = new Dictionary<string, object>();
        metaData.Add("SBPE", offset);
        AddGameLevelEvent(node.m_ID.ToString(), distanceOfNode, metaData);
    }

    public bool CanSummonUllr()
    {
        return m_tutorialMode || PerfectRunBoosts > 0;
    }

    /// <summary>
    /// Outside tutorial mode it spends one boost and, for the main player with the Ullr HUD element
    /// active, fires the summon_ullr game event; in tutorial mode it does nothing. It does not
    /// check the count itself, so callers test PerfectRunBoosts or CanSummonUllr first.
    /// </summary>
    public void SummonUllr()
    {
        if (!m_tutorialMode)
        {
            PerfectRunBoosts -= 1;

            // check if we should fire the feedback popup for the player (UI check)
            // check if it is the player who has caused this send
            if (gameObject == Singleton<LevelManager>.Instance.MainPlayer)
            {
                // feedback popup for the UI
                if (m_playerHUD.GetElement("Ullr").activeSelf == true)
                {
                    // fire the feedback event
                    Singleton<SceneController>.Instance.FireGameEvent("summon_ullr", gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Grades the opening tap by the current time score. A score of 0 counts as a failed start:
    /// penalty, popup and hint are swapped for the missed-start data while the score stays 0. The
    /// result is logged as input_start at progress 0 with the time score and score, then the
    /// penalty is applied and postActionState plus _start is fired.
    /// </summary>
    public void HandleStart()
    {
        // run generic start handler
        m_rulesHandle.FireEvent("character_action", gameObject, gameObject);

        float speedPenalty;
        Rules.Popup popup;
	    Rules.Popup hint;
        float score;
        AnimType animType;
        string postActionState;

        // Stays 0 if no stat tracker was found in Start.
        float timeScore = 0f;

        if (m_gameplayStatTracker != null)
        {
            timeScore = m_gameplayStatTracker.GetTimeScore();
        }

        Singleton<GameplayTuningManager>.Instance.GetSuccessfulStartData(timeScore, out speedPenalty, out score, out popup, out hint, out animType, out postActionState);

        //Fail
        if (score == 0)
        { 
            // `warm-up missed` + penalty
            Singleton<GameplayTuningManager>.Instance.GetMissedStartData(out speedPenalty, out popup, out hint);
        }

        Dictionary<string, object> metaData = new Dictionary<string, object>();

        metaData.Add("SET", timeScore);
        metaData.Add("SS", score);

        AddInputLevelEvent("OnTapForStart");
        AddGameLevelEvent("input_start", 0, metaData);


        DisplayPopup(popup, hint);
        ApplySpeedPenalty(speedPenalty);

        m_rulesHandle.FireEvent("character_action_end", gameObject, gameObject);
        // The event name comes from the tuning result: a state X fires X_start.
        m_rulesHandle.FireEvent(postActionState + "_start", gameObject, gameObject);
    }

    /// <summary>
    /// Grades a jump from the record HandlePrepForJump logged under this node's ID. Without that
    /// record and with no boosts left, the jump takes the missed penalty, is logged with JS 0 and
    /// plays the miss animation. With boosts left, a record with JPE 10 is synthesized and
    /// retrieved so the grading path below still runs.
    /// </summary>
    public void HandleJump(GameObject jumpObj)
    {
        // run generic action handler
        m_rulesHandle.FireEvent("character_action", gameObject, gameObject);

        EventNode node = FetchEventNode(jumpObj);
        LevelEvent levelEvent = m_levelEventTracker.RetrieveLevelEvent(node.m_ID.ToString());

        // miss path
        if (levelEvent == null) 
        {
            if (PerfectRunBoosts <= 0)
            {
                float speedPenalty;
                Rules.Popup popup;
			    Rules.Popup hint;

                // Missed Jump ( maximum penalized until we find an event marker for jump )
                Singleton<GameplayTuningManager>.Instance.GetMissedJumpData(out speedPenalty, out popup, out hint);
            
                ApplySpeedPenalty(speedPenalty);

                Dictionary<string,object> metaData = new Dictionary<string,object>();
                metaData.Add("JS", 0f);
                // Logged at the node's distance with JS 0, so RewindToCheckpoint still finds it as
                // the latest jump.
                AddGameLevelEvent(node.m_ID.ToString(), Singleton<LevelManager>.Instance.GetDistOfEventNode(node), metaData);

                // run generic action end handler
                m_rulesHandle.FireEvent("character_action_end", gameObject, gameObject);
			
                // Run score event missed (i.e not active/paused) 
                // ... (time_capture.cs uses animScore for its sake)
                m_rulesHandle.FireEventWithArg("jumpLaunch", gameObject, gameObject, "score", (float) 0);
                m_rulesHandle.FireEvent("missed_jump", gameObject, gameObject);
      
                // animation
                m_movementController.Jump("miss");


                DisplayPopup(popup,hint);
            }
            else
            {
                Dictionary<string,object> metaData = new Dictionary<string,object>();
                metaData.Add("JPE", 10f);
                // The synthesized record sits at progress 0 with a fixed offset of 10. With a prep
                // range of 20 it grades as (1 - 0.5) * 100 = 50, and a nonzero penalty from that
                // grade still triggers the boost override below.
                AddGameLevelEvent(node.m_ID.ToString(),0f,metaData);

                levelEvent = m_levelEventTracker.RetrieveLevelEvent(node.m_ID.ToString());
            }
        }

        
        if (levelEvent != null)
        {
            // The cast needs a boxed float, which the prep handler and the synthesized record both
            // store. The grade is offset over range, clamped to 0..1, then inverted: with range
            // 10, offset 2.5 gives 0.25, then 0.75, passed as 75; an offset of 0 or less gives
            // 100, one of 10 or more gives 0.
            float offset = (float)levelEvent.MetaData["JPE"];

            // need to fetch the earlier event to determine the value
            float normalizedOffset = offset / Singleton<GameplayTuningManager>.Instance.GetPrepForJumpRange();
            // 0 is perfect, 1 is super early
            normalizedOffset = 1 - Mathf.Clamp(normalizedOffset, 0f, 1f);
        
            float speedPenalty;
            Rules.Popup popup;
		    Rules.Popup hint;
            float score;
            AnimType animType;
            string postActionState;

            // Tune Jump
            Singleton<GameplayTuningManager>.Instance.GetSuccessfulJumpData(
                normalizedOffset * 100f, // convert to percentage units
                m_gearTracker.m_jumpAssist, 
                out speedPenalty, 
                out score, 
                out popup, 
                out hint, 
                out animType, 
                out postActionState);

            // Any nonzero penalty while boosts remain spends one and re-grades at 100, the value
            // an offset of 0 yields, overwriting every out value.
            if (PerfectRunBoosts > 0 && speedPenalty != 0)
            {
                SummonUllr();
                // Ullr gives a perfect jump
                Singleton<GameplayTuningManager>.Instance.GetSuccessfulJumpData(
                100,
                m_gearTracker.m_jumpAssist,
                out speedPenalty,
                out score,
                out popup,
                out hint,
                out animType,
                out postActionState);
            }

            // Writes the jump score into the prep record itself. Dictionary.Add needs JS to be
            // absent, so each prep record holds one jump result; RewindToCheckpoint finds jumps by
            // this key.
            levelEvent.MetaData.Add("JS", score);

            ApplySpeedPenalty(speedPenalty);

            // Run score event (i.e not active/paused) 
            m_rulesHandle.FireEventWithArg("jumpLaunch", gameObject, gameObject, "score", score);

            // run generic action end handler
            m_rulesHandle.FireEvent("character_action_end", gameObject, gameObject);

            // postActionState picks both the rule event name (state plus _jump) and the jump
            // animation.
            m_rulesHandle.FireEvent(postActionState + "_jump", gameObject, gameObject);

            // animation
            m_movementController.Jump(postActionState);

            DisplayPopup(popup,hint);
        }
    }

    /// <summary>
    /// Lunges are pass or fail: only whether a prep record exists under this node's ID matters, not
    /// its offset. A miss with no boosts takes the missed-lunge speed penalty and logs LS 0. With
    /// boosts, one is spent and an LPE record is synthesized, so the success path below writes LS 1
    /// and fires perform_lunge with score 1.
    /// </summary>
    public void HandleLunge(GameObject lungeObj)
    {
        // run generic action handler
        m_rulesHandle.FireEvent("character_action", gameObject, gameObject);

        EventNode node = FetchEventNode(lungeObj);
        LevelEvent levelEvent = m_levelEventTracker.RetrieveLevelEvent(node.m_ID.ToString());

        if (levelEvent == null)
        {
            if (PerfectRunBoosts <= 0)
            {
                float speedPenalty;
                // Missed Lunge	( maximum penalized until we find an event marker for lunge )
                Singleton<GameplayTuningManager>.Instance.GetMissedLungeData(out speedPenalty);
                // The penalty is negated before use, e.g. 4 becomes an adjustment of -4.
                m_speedModel.ApplySpeedAdjustment(-(speedPenalty), 1);

                Dictionary<string,object> metaData = new Dictionary<string,object>();
                metaData.Add("LS", 0f);
                AddGameLevelEvent(node.m_ID.ToString(), Singleton<LevelManager>.Instance.GetDistOfEventNode(node),metaData);

                // run generic action end handler
                m_rulesHandle.FireEvent("character_action_end", gameObject, gameObject);
                m_rulesHandle.FireEvent("missed_lunge", gameObject, gameObject);
            }
            else
            {
                SummonUllr();
                Dictionary<string,object> metaData = new Dictionary<string,object>();
                metaData.Add("LPE", 10f);
                AddGameLevelEvent(node.m_ID.ToString(),0f,metaData);

                levelEvent = m_levelEventTracker.RetrieveLevelEvent(node.m_ID.ToString());
            }
        }

        if (levelEvent != null)
        {
            levelEvent.MetaData.Add("LS",1f);
	
            // run generic action end handler
            m_rulesHandle.FireEvent("character_action_end", gameObject, gameObject);

            // Success Lunge	(Run score event (i.e not active/paused) )
            m_rulesHandle.FireEventWithArg("perform_lunge", gameObject, gameObject, "score", (float) 1);
        }
    }

    /// <summary>
    /// Grades a start boost like a jump, from the SBPE offset and GetPrepForStartBoostRange. Its
    /// miss branch runs only when CanSummonUllr fails, so in tutorial mode a missing record is
    /// always synthesized with SBPE 10 instead, and no boost is spent for it.
    /// </summary>
    public void HandleStartBoost(GameObject boostObj)
    {
        // run generic action handler
        m_rulesHandle.FireEvent("character_action", gameObject, gameObject);

        EventNode node = FetchEventNode(boostObj);
        LevelEvent levelEvent = m_levelEventTracker.RetrieveLevelEvent(node.m_ID.ToString());

        if (levelEvent == null)
        {
            if (!CanSummonUllr())
            {
                float speedPenalty;
                Rules.Popup popup;
			    Rules.Popup hint;

                // Missed StartBoost
                Singleton<GameplayTuningManager>.Instance.GetMissedStartBoostData(out speedPenalty, out popup, out hint);
                ApplySpeedPenalty(speedPenalty);

                Dictionary<string,object> metaData = new Dictionary<string,object>();
                metaData.Add("SBS", 0f);
                AddGameLevelEvent(node.m_ID.ToString(), Singleton<LevelManager>.Instance.GetDistOfEventNode(node),metaData);

                m_rulesHandle.FireEvent("missed_lunge", gameObject, gameObject);

                DisplayPopup(popup,hint);
            }
            else
            {
                Dictionary<string,object> metaData = new Dictionary<string,object>();
                metaData.Add("SBPE", 10f);
                AddGameLevelEvent(node.m_ID.ToString(),0f,metaData);

                levelEvent = m_levelEventTracker.RetrieveLevelEvent(node.m_ID.ToString());
            }
        }

        if (levelEvent != null)
        {
            float offset = (float)levelEvent.MetaData["SBPE"];

            // With a range of 8, an offset of 2 gives 2 / 8 = 0.25, inverted to 0.75 and passed as
            // 75.
            float normalizedOffset = offset / Singleton<GameplayTuningManager>.Instance.GetPrepForStartBoostRange();
            normalizedOffset = 1 - Mathf.Clamp(normalizedOffset, 0f, 1f);

            float speedPenalty;
            Rules.Popup popup;
		    Rules.Popup hint;
            float score;
            AnimType animType;
            string postActionState ;
                
            // Tune start boost
            Singleton<GameplayTuningManager>.Instance.GetSuccessfulStartBoostData(
                normalizedOffset * 100,
                out speedPenalty, 
                out score, 
                out popup,
                out hint,
                out animType,
                out postActionState);
	
            // Spends through CanSummonUllr rules and uses one PerfectRunBoosts outside tutorial mode; in
            // tutorial mode it re-grades at 100 with no feedback.
            if (CanSummonUllr() && speedPenalty != 0)
            {
                // Repeats SummonUllr's spending and feedback inline, so a change to one must be
                // mirrored in the other.
                if (!m_tutorialMode)
                {
                    PerfectRunBoosts -= 1;

                    // check if we should fire the feedback popup for the player
                    if (gameObject == Singleton<LevelManager>.Instance.MainPlayer)
                    {
                        // check if we should fire the feedback popup for UI popup
                        if (m_playerHUD.GetElement("Ullr").activeSelf == true)
                        {
                            Singleton<SceneController>.Instance.FireGameEvent("summon_ullr", gameObject);
                        }
                    }
                }
                // Re-grades at 100, overwriting every out value.
                Singleton<GameplayTuningManager>.Instance.GetSuccessfulStartBoostData(
                    100,
                    out speedPenalty,
                    out score,
                    out popup,
                    out hint,
                    out animType,
                    out postActionState);
            }

            // Same one-result-per-record rule as JS in HandleJump.
            levelEvent.MetaData.Add("SBS", score);

            ApplySpeedPenalty(speedPenalty);

            // Success StartBoost ( Run score event (i.e not active/paused) )
            m_rulesHandle.FireEventWithArg("perform_start_boost", gameObject, gameObject, "score", score);
			
            // Here the state event fires before character_action_end, while HandleJump fires its
            // state event after it.
            m_rulesHandle.FireEvent(postActionState + "_pro_start", gameObject, gameObject);

            // run generic action end handler
            m_rulesHandle.FireEvent("character_action_end", gameObject, gameObject);

            DisplayPopup(popup, hint);
        }
    }

    /// <summary>
    /// Called when a turn passes without input. With boosts left, the first such turn spends one
    /// and sets m_perfectTurnActive; that turn and any later missed turns are then graded as
    /// entries at the window middle through HandleStartTurn, until a turn exit clears the flag.
    /// Otherwise the missed-turn entry data is applied, missed_turn fires and the curve movement is
    /// set to miss.
    /// </summary>
    public void HandleNoActionInTurn(GameObject turnObj)
    {
        // Not in a perfect run, penalize if action is not performed
        // ...while in one, if we've performed an off the wall already,
        // allow missed input inside turns thereafter
        if (PerfectRunBoosts > 0 || m_perfectTurnActive)
        {
            // Fire the Ullr Summon event
            if (!m_perfectTurnActive)
            {
                SummonUllr();
                m_perfectTurnActive = true;
            }
            HandleStartTurn(turnObj);
        }
        else
        {
            float speedPenalty;
            Rules.Popup popup;
	        Rules.Popup hint;

            // Missed Turn ( maximum penalized until we find an event marker for turn )
            Singleton<GameplayTuningManager>.Instance.GetMissedTurnData(GameplayTuningManager.ActionSegment.Enter,
                                                                        out speedPenalty,
                                                                        out popup,
                                                                        out hint);
        
            ApplySpeedPenalty(speedPenalty);
	
            // run generic action end handler
            m_rulesHandle.FireEvent("character_action_end", gameObject, gameObject);
            m_rulesHandle.FireEvent("missed_turn", gameObject, gameObject);
            m_movementController.SetCurveMovementContext("miss");
            DisplayPopup(popup,hint);
        }
    }

    /// <summary>
    /// Entry and exit share HandleTurn; the segment selects the range, tuning data, logged key and
    /// fired events.
    /// </summary>
    public void HandleStartTurn(GameObject turnObj)
    {
        HandleTurn(turnObj, GameplayTuningManager.ActionSegment.Enter);
    }

    public void HandleExitTurn(GameObject turnObj)
    {
        HandleTurn(turnObj, GameplayTuningManager.ActionSegment.Exit);
    }

    /// <summary>
    /// Grades a turn segment by where the character is, at the time of the call, inside a window
    /// centered on the node. With the node at 100 and a range of 20 the window starts at 90: a
    /// character at 95 gives 5 / 20 = 0.25, passed as 25, one at 100 gives 50, and positions
    /// outside clamp to 0 or 100. Entry stores its score as TES; exit averages it with the latest
    /// TES into TAS and ends any override.
    /// </summary>
    public void HandleTurn(GameObject turnObj, GameplayTuningManager.ActionSegment segment)
    {
        // run generic action handler
        m_rulesHandle.FireEvent("character_action", gameObject, gameObject);

        EventNode node = FetchEventNode(turnObj);

        float range = Singleton<GameplayTuningManager>.Instance.GetTurnRange(segment);
        float centerDist = Singleton<LevelManager>.Instance.GetDistOfEventNode(node);
        float distToTrigDist = centerDist - (range * 0.5f);
        float currentDist = m_movementController.TotalDistanceTravelled;
        currentDist -= distToTrigDist;


        float normalizedOffset = currentDist / range;
		
        normalizedOffset = Mathf.Clamp(normalizedOffset, 0f, 1f);
		
        // While an override is active the offset is pinned to 0.5, the same 50 used for the boost
        // re-grade below.
        if (m_perfectTurnActive == true)
            normalizedOffset = 0.5f;

        // pass this to the grading function here
        string lastEventId = node.m_ID.ToString();
        // The game event is logged at the node's distance, not the current one.
        float lastEventProgress = centerDist;

        Dictionary<string, object> metaData = new Dictionary<string,object>();
        metaData.Add("TE", normalizedOffset);

        float speedPenalty;
        float score;
        Rules.Popup popup;
	    Rules.Popup hint;
        AnimType animType;
        string postActionState;

        float minAnalogAngleLeavingTurn = 0;
        float maxAnalogAngleLeavingTurn = 0;

        Singleton<GameplayTuningManager>.Instance.GetSuccessfulTurnData(
            segment,
            normalizedOffset * 100,
            m_gearTracker.m_turnAssist,
            out speedPenalty,
            out score,
            out popup,
            out hint,
            out animType,
            out postActionState,
            out minAnalogAngleLeavingTurn,
            out maxAnalogAngleLeavingTurn);

        // A nonzero penalty while boosts remain re-grades at 50, spends a boost and pins the rest
        // of this turn to the middle.
        if (PerfectRunBoosts > 0 && speedPenalty != 0)
        {
            Singleton<GameplayTuningManager>.Instance.GetSuccessfulTurnData
                (segment,
                50,
                m_gearTracker.m_turnAssist,
                out speedPenalty,
                out score,
                out popup,
                out hint,
                out animType,
                out postActionState,
                out minAnalogAngleLeavingTurn,
                out maxAnalogAngleLeavingTurn);

            SummonUllr();
            m_perfectTurnActive = true;
        }

        ApplySpeedPenalty(speedPenalty);

        if (segment == GameplayTuningManager.ActionSegment.Exit)
        {
            AddInputLevelEvent("ORFA");

            // Get 'TES' if it exists & normalize it + add metaData entry
            LevelEvent levelEvent = m_levelEventTracker.RetrieveMostRecentEventWithMetaType("TES");
            // Without a prior TES the entrance counts as 0, which halves the exit score.
            float entranceScore = 0f;
            if (levelEvent != null)
            {
                entranceScore = System.Convert.ToSingle(levelEvent.MetaData["TES"]);
            }

            // E.g. an entrance of 0.8 and an exit of 0.4 give 0.6.
            float fullScore = (entranceScore + score) * 0.5f;
            metaData.Add("TAS", fullScore);
            // Ends any override so the next turn is graded normally.
            m_perfectTurnActive = false;
        }
        else
        {
            AddInputLevelEvent("OTFA");

            metaData.Add("TES",score);
        }

        // Both segments log under the same node ID and distance; entry carries TES, exit carries
        // TAS.
        AddGameLevelEvent(lastEventId, lastEventProgress, metaData);

        if (segment == GameplayTuningManager.ActionSegment.Exit)
        {
            // run generic action end handler
            if (animType == AnimType.PERFECT)
            {
                // A PERFECT exit fires tuck instead of exitTurn, both with the anim type passed as
                // a float.
                m_rulesHandle.FireEventWithArg("tuck", gameObject, gameObject, "animStyle", (float)animType);
            }
            else
            {
                m_rulesHandle.FireEventWithArg("exitTurn", gameObject, gameObject, "animStyle", (float)animType);
            }
            m_rulesHandle.FireEvent("character_action_end", gameObject, gameObject);

            // generic automatic action player trigger event with postActionState
            m_rulesHandle.FireEvent(postActionState + "_turn_exit", gameObject, gameObject); 
        }
        else
        {
            m_rulesHandle.FireEventWithArg("startTurn", gameObject, gameObject, "animStyle", (float)animType);
			  
            // Maps the entry score onto the analog angle range: with min 0, max 2 and score 1,
            // turnPercent is 0.5. When min equals max it stays 1, which avoids dividing by zero.
            float turnPercent = 1;
            if(maxAnalogAngleLeavingTurn != minAnalogAngleLeavingTurn)
            {
                turnPercent = (score - minAnalogAngleLeavingTurn) / (maxAnalogAngleLeavingTurn - minAnalogAngleLeavingTurn);
            }
            m_rulesHandle.FireEvent(postActionState + "_turn", gameObject, gameObject); 
            // set the proper animation
            m_movementController.Turn(postActionState, turnPercent);
        }

        // For the main player, entry remembers whether its popup was feedback_perfect, and a
        // feedback_perfect exit after such an entry swaps in the feedbackPerfectWithKicker popup.
        Rules.Popup popupToDisplay = popup;

        // for the time being, only the player can activate this check
        if (Singleton<LevelManager>.Instance.MainPlayer == gameObject)
        {
            if (segment == GameplayTuningManager.ActionSegment.Enter)
            {
                if (popup.popupType == "feedback_perfect")
                {
                    m_turnStartPerfect = true;
                }
                else
                {
                    m_turnStartPerfect = false;
                }
            }

            if (segment == GameplayTuningManager.ActionSegment.Exit)
            {
                if (m_turnStartPerfect)
                {
                    if (popup.popupType == "feedback_perfect")
                    {
                        popupToDisplay = Rules.RulesManager.Instance().GetByName<Rules.Popup>("feedbackPerfectWithKicker", true);
                    }
                }
            }
        }
        DisplayPopup(popupToDisplay, hint);
    }

    /// <summary>
    /// Logs a checkpoint at the current distance, named by that distance. Its metadata (spline
    /// percentage CKSP, time score CKT, speed CS) is what RewindToCheckpoint reads back, and CKT is
    /// the key it searches by.
    /// </summary>
    public void RecordCheckpoint()
    {
        string name = "checkpoint_" + m_movementController.TotalDistanceTravelled;

        float progress = m_movementController.TotalDistanceTravelled;

        Dictionary<string,object> metaData = new Dictionary<string,object>();
        float distFromNode = m_movementController.TotalDistanceTravelled - m_movementController.m_sceneNode.DistanceValue;
        metaData.Add("CKSP",m_movementController.SplinePath.GetPercentage(distFromNode));
        metaData.Add("CKT",m_gameplayStatTracker.GetTimeScore());
        metaData.Add("CS",m_movementController.SpeedModel.GetCurrentSpeed());

        AddGameLevelEvent(name, progress, metaData);
    }

    /// <summary>
    /// Rolls back to the latest checkpoint logged before the most recent graded jump or turn. It
    /// takes the higher index of the latest JS and TAS events, e.g. a jump at 12 and a turn at 15
    /// give 15, and returns early if neither exists or no checkpoint is found.
    /// </summary>
    public void RewindToCheckpoint(string[] countdownStrings)
    {
        LevelEvent jumpEvt = m_levelEventTracker.RetrieveMostRecentEventWithMetaType("JS");
        LevelEvent turnEvt = m_levelEventTracker.RetrieveMostRecentEventWithMetaType("TAS");

        int mostEventIndex = -1;

        if (jumpEvt != null && turnEvt != null)
        {
            mostEventIndex = Mathf.Max(jumpEvt.Index, turnEvt.Index);
        }
        else
        {
            if (jumpEvt != null)
                mostEventIndex = jumpEvt.Index;
            else if(turnEvt != null)
                mostEventIndex = turnEvt.Index;
            else
                return;
        }

        // Searches CKT events with 0 and mostEventIndex as the index bounds.
        LevelEvent checkpointEvent = m_levelEventTracker.RetrieveMostRecentEventWithMetaType("CKT",0,mostEventIndex);

        if (checkpointEvent == null)
            return;

        CommonSceneNode sceneNode = m_movementController.m_sceneNode;

        // Walks back through scene nodes until one starts at or before the checkpoint distance, so
        // the character lands on the node that holds it.
        while (checkpointEvent.Progress < sceneNode.DistanceValue)
        {
            sceneNode = sceneNode.m_prev;
        }

        // Relocation needs the SceneNode subtype of the found node.
        SceneNode castNode = sceneNode as SceneNode;

        castNode.AttachAndRelocateCharacter(gameObject, checkpointEvent.Progress, System.Convert.ToSingle(checkpointEvent.MetaData["CKSP"]));

        Singleton<SceneController>.Instance.FireGameEvent("pause_progress", gameObject);

        // absorb any physics events
        m_rulesHandle.FireEvent("tuck", gameObject, gameObject);

        // Set values in scene
        float revertSpeed = System.Convert.ToSingle(checkpointEvent.MetaData["CS"]);
        // Restores the speed recorded at the checkpoint.
        m_movementController.SpeedModel.ForceImmediateExplicitSpeed(revertSpeed);

        // stop movement to settle inertia conditions
        m_movementController.DisableMovementController();

        // match ghost to player
        float cachedTime = m_gameplayStatTracker.GetTimeScore();
        // The time score from before the reset is kept so the ghost resumes from where it was,
        // while the player's clock goes back to the checkpoint time.
        m_gameplayStatTracker.ResetTimeScore(System.Convert.ToSingle(checkpointEvent.MetaData["CKT"]));

        if (m_ghostMovementController != null)
        {
            GhostController ghostController = m_ghostMovementController.gameObject.GetComponent<GhostController>();

            if(ghostController != null)
            {
                ghostController.DisableGhostMovement();
                ghostController.ReneableGhostMovementAtTime(cachedTime);
            }
        }

        Singleton<LevelManager>.Instance.GameplayCamera.SetPerfectFrame();
        
        // remove events logged after the checkpoint
        m_levelEventTracker.RemoveEventsFromIndexToIndex(checkpointEvent.Index + 1, -1);

	    // Start timer to retrigger the game
        OnScreenTimer countdownTimer = Singleton<SceneController>.Instance.gameObject.AddComponent<OnScreenTimer>();

        // The timer added to SceneController's object shows these strings and notifies that same
        // object when it completes.
        countdownTimer.SetTimerStrings(countdownStrings);

        countdownTimer.SetObjectToNotifyOnTimerCompletion(Singleton<SceneController>.Instance.gameObject);

        // clear event node triggers by type beyond the checkpoint
        // As long as these lists are contained in LevelManager and LevelManager
        // is a singleton with the same lifetime as SceneController, encapsulation is preserved.
        Singleton<LevelManager>.Instance.ClearEventNodeTriggersInDistRange(gameObject, checkpointEvent.Progress, -1.0f, "event_playerTriggered");
        // Each call clears triggers of one event type for this character from the checkpoint
        // distance, with -1 as the end distance.
        Singleton<LevelManager>.Instance.ClearEventNodeTriggersInDistRange(gameObject, checkpointEvent.Progress, -1.0f, "event_prepForJump");
        Singleton<LevelManager>.Instance.ClearEventNodeTriggersInDistRange(gameObject, checkpointEvent.Progress, -1.0f, "event_prepForTurn");
        Singleton<LevelManager>.Instance.ClearEventNodeTriggersInDistRange(gameObject, checkpointEvent.Progress, -1.0f, "event_finishedTurnAction");
        Singleton<LevelManager>.Instance.ClearEventNodeTriggersInDistRange(gameObject, checkpointEvent.Progress, -1.0f, "event_jumpTakeoff");
        Singleton<LevelManager>.Instance.ClearEventNodeTriggersInDistRange(gameObject, checkpointEvent.Progress, -1.0f, "event_prepForExitTurn");

        // Resets the trigger agent's search indices after the trigger lists were cleared.
        gameObject.GetComponent<EventTriggerAgent>().ResetEventTriggerSearchIndices();
    }

    /// <summary>
    /// Re-enables the movement disabled in RewindToCheckpoint and fires restore_progress, the
    /// counterpart of its pause_progress.
    /// </summary>
    public void RestoreGameplay()
    {
        m_movementController.EnableMovementController();
        Singleton<SceneController>.Instance.FireGameEvent("restore_progress", gameObject);
    }

    /// <summary>
    /// Unlike the rewind countdown, this timer notifies the main player's object on completion.
    /// </summary>
    public void StartCountdown(string[] countdownStrings)
    {
        OnScreenTimer countdownTimer = Singleton<SceneController>.Instance.gameObject.AddComponent<OnScreenTimer>();

        countdownTimer.SetTimerStrings(countdownStrings);

        countdownTimer.SetObjectToNotifyOnTimerCompletion(Singleton<LevelManager>.Instance.MainPlayer);
    }

    public void HandleProJump(GameplayLogic.ProJumpLogic.EventType eventType, GameObject targetObj)
    {
        m_proJumpLogicHandlerObject.HandleEvent(eventType, targetObj);
    }


    // note this is applying a speed boost or penalty because SetSpeedAdjustment
    // isn't good for applying a percentage variation.
    public void ApplySpeedPenalty(float penalty)
    {
        // 0 means no speed adjustment
        if (penalty != 0)
        {
            // penalties are always applied as negative adjustments
            if (penalty > 0)
            {
                // Positive values are negated so each adjustment slows the character: 5 becomes
                // -5, while -3 passes through unchanged.
                penalty = -penalty;
            }
            m_speedModel.ApplySpeedAdjustment(penalty, 1);
        }

    }

    /// <summary>
    /// Toggles the tutorial rules used by CanSummonUllr, SummonUllr and HandleStartBoost.
    /// </summary>
    public void SetTutorialMode(bool active)
    {
        m_tutorialMode = active;
    }
}
