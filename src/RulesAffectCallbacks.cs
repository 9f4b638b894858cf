/*
 * Implements the actions that data-driven rules can perform when they fire, from debug logging and
 * HUD toggles to turn, jump and finish-line gameplay, tutorial steps, popups and saved player
 * data. Each nested class implements Rules.IAffectCallback with a single Execute(source, target,
 * value, context, rule) method and reads its parameters from the rule: valueStr for a name or
 * list, affectValue for a number, affectData or data for keyed values, and context.parentStatus
 * for the status that owns the rule. Get joins these callbacks with the common set into one list
 * for the rules system. The shared state is the static lookup tables, the one instance per
 * callback in the callbacks array, and a cached HUD reference in SHOW_HUD. Most callbacks reach
 * scene singletons such as LevelManager, GameManager and SceneController, so they expect a loaded
 * game scene.
 */
using TalviNia;
using System;
using System.Collections.Generic;
using UnityEngine;
using EventType = GameplayLogic.ProJumpLogic.EventType;

/// <summary>
/// Static container for this game's rule actions; it is never instantiated, and the nested classes
/// only share its lookup tables and GetLayer helper.
/// </summary>
public class RulesAffectCallbacks
{
	/// <summary>
	/// Maps the text name of each pro-jump event type to its enum value, so a rule's valueStr such
	/// as "JumpLiftOff" becomes EventType.JumpLiftOff in PRO_JUMP_ACTION. Keys come from ToString,
	/// so they match the enum member names exactly and case-sensitively.
	/// </summary>
	public static readonly Dictionary<string, EventType> PRO_JUMP_EVENT_BY_NAME = new Dictionary<string, EventType>
	{
		{ EventType.JumpEnterAction.ToString(), EventType.JumpEnterAction },
		{ EventType.JumpLiftOff.ToString(), EventType.JumpLiftOff },
		{ EventType.JumpDurationAction.ToString(), EventType.JumpDurationAction },
		{ EventType.JumpExit.ToString(), EventType.JumpExit }
	};
	
	/// <summary>
	/// Same name-to-enum table for prefab group layers, read by GetLayer when a rule activates or
	/// deactivates level prefabs by layer.
	/// </summary>
	public static readonly Dictionary<string, Rules.PrefabGroupLayer> PREFAB_GROUP_LAYER_BY_NAME = new Dictionary<string, Rules.PrefabGroupLayer>
	{
		{ Rules.PrefabGroupLayer.DEFAULT.ToString(), Rules.PrefabGroupLayer.DEFAULT },
		{ Rules.PrefabGroupLayer.BACKGROUND.ToString(), Rules.PrefabGroupLayer.BACKGROUND },
		{ Rules.PrefabGroupLayer.GAMEPLAY.ToString(), Rules.PrefabGroupLayer.GAMEPLAY },
		{ Rules.PrefabGroupLayer.NONE.ToString(), Rules.PrefabGroupLayer.NONE }
	};
	
	/// <summary>
	/// Resolves a layer name through the dictionary indexer, so a name outside the four keys throws
	/// KeyNotFoundException and a null name throws ArgumentNullException instead of falling back to
	/// a default layer.
	/// </summary>
	private static Rules.PrefabGroupLayer GetLayer (string layerName)
	{
		return PREFAB_GROUP_LAYER_BY_NAME[layerName];
	}
	
	/// <summary>
	/// One shared instance per action class; every rule that names an action reuses the same
	/// object, so Execute gets all per-call data through its parameters, and only SHOW_HUD keeps
	/// state, in a static field.
	/// </summary>
	public static Rules.IAffectCallback[] callbacks = new Rules.IAffectCallback[] {
		// In the case of statuses the first GameObject is the caster and the second is the target.
		
		new DEBUG_LOG(),
		new DUMP_STATUSES(),
		new CROSSED_FINISH_LINE_FIRST(),
		new RECORD_PLAYER_TIME(),
		new START_GAMEPLAY(),
		new CHECK_FOR_AUTO_START(),
		new RESTORE_GAMEPLAY(),
		new SHOW_HUD(),
		new ENABLE_INPUT(),
		new DISABLE_INPUT(),
		new SET_MOVEMENT_BEHAVIOUR(),
		new SPAWN_OBJECT(),
		new ACTIVATE_NEXT_LEVEL_PREFAB(),
		new DEACTIVATE_LAST_LEVEL_PREFAB(),
		new END_MISSION(),
		new TAP_FOR_START(),
		new TAP_FOR_JUMP(),
		new TAP_FOR_LUNGE(),
		new TAP_FOR_START_BOOST(),
		new SET_CURVE_CONTEXT(),
		new START_CURVE_BEHAVIOURS(),
		new TAP_FOR_TURN(),
		new RELEASE_FOR_TURN_EXIT(),
		new NO_ACTION_IN_TURN(),
		new MISSED_TURN_EXIT(),
		new SET_TURN_DIRECTION(),
		new SET_TURN_DIRECTION_RIGHT(),
		new SET_TURN_DIRECTION_LEFT(),
		new JUMP_LAUNCH(),
		new PERFORM_LUNGE(),
		new PERFORM_START_BOOST (),
		new TRANSITION_SCREEN(),
		new TRANSITION_OVERLAY(),
		new UI_ALERT_MESSAGE(),
		new CHANGE_GAME_SPEED(),
		new RECORD_CHECKPOINT(),
		new COUNTDOWN_ACTIVATED(),
		new ATTEMPT_FLOW(),
		new ATTEMPT_REWIND(),
		new REWIND_ACTIVATED(),
		new CHANGE_CAMERA_POLICY (),
		new SETUP_FINISH_PRESENTATION(),
		new SET_LABEL(),
		new SHOW_HUD_ELEMENT(),
		new HIDE_HUD_ELEMENT(),
		new TRANSITION_FROM_GAME_SCENE(),
		new ADD_STATUS_BY_NAME(),
		
		new DISABLE_ALL_UI(),
		new ENABLE_UI(),
		new SAVE_RULE_EVENT(),
		new ENABLE_UI_OBJECT(),
		new DISABLE_UI_OBJECT(),
		new ADD_HIGHLIGHT_OBJECT(),
		new REMOVE_HIGHLIGHT_OBJECT(),
		new ACTIVATE_HIGHLIGHT(),
		new DEACTIVATE_HIGHLIGHT(),
		new ACHIEVEMENT(),
		new SAVE_ONLINE(),
		new PAUSE_ACHIEVEMENT_NOTIFICATION(),
		new UNPAUSE_ACHIEVEMENT_NOTIFICATION(),
		
		new GRANT_ACHEIVEMENTS_ENABLED(),
		new GRANT_ACHIEVEMENTS_DISABLED(),
		new GRANT_BOOSTS(),
		new CLOSE_GAMEPLAY_POPUP (),
		new CLOSE_POPUP(),
		new CLEAR_POPUP_REQUESTS(),

		new REQUEST_VIDEO_AD (),

		new PROGRESS_TUTORIAL_BRANCH(),
		new SET_ATTENTION_ARROW_TARGET(),
		new SAVE_TUTORIAL_DATA(),
		new HIJACK_TRANSITION_BUTTON(),
		new RESTORE_TRANSITION_BUTTON(),
		new UNLOCK(),
		new SETUP_NEXT_LEVEL(),
		new HACK_CAMPAIGN_LEVEL(),
		new SetTimeScore(),
		new SEND_TUTORIAL_EVENT(),
		new PAUSE_UI_ANIMATION_SEQUENCER(),
		new UNPAUSE_UI_ANIMATION_SEQUENCER(),
		new DIRECT_TO_SHOP_ITEM(),
		new STOP_MUSIC(),
		new SET_BOOST_COUNT(),
		new SEND_SCREEN_MESSAGE(),
		new PRO_JUMP_ACTION (),
		new ADD_TUTORIAL_STEP(),
		new GIVE_TICKETS(),
		new ACTIVATE_GAMEPLAY_TUTORIAL_MODE(),
		new DEACTIVATE_GAMEPLAY_TUTORIAL_MODE(),
		new RESTORE_TUTORIAL_BRANCH(),
		new MAT_ACTION_COMPLETE(),
		new DISABLE_UI_CAMERA(),
		new ENABLE_UI_CAMERA(),
		new FORCE_SAVE_PLAYER_DATA(),
		new CREATE_ONLINE_GIFT(),
		new SHOW_LOGIN_POPUP(),
	};

	
	/// <summary>
	/// Builds the full callback list that the rules system uses: the common callbacks first, then
	/// this file's array.
	/// </summary>
	public static List<Rules.IAffectCallback> Get ()
	{
		// A new list is built on every call, so adding to or removing from the result leaves both
		// static source arrays unchanged.
		List<Rules.IAffectCallback> rulesAffectCallbacks = new List<Rules.IAffectCallback>(Rules.CommonRulesAffectCallbacks.callbacks);
		// Appending after the common set keeps the common callbacks at the front of the returned
		// list.
		rulesAffectCallbacks.AddRange(callbacks);
		return rulesAffectCallbacks;
	}
	
    /// <summary>
    /// Writes one log entry describing the rule that fired, but only while debugRulesLogging is on.
    /// </summary>
    public class DEBUG_LOG : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// In the case of statuses the first GameObject is the caster and the second is the target.
			if (GameManager.Instance.Debug.debugRulesLogging) {
				// The frame count lets log lines from rules firing in the same frame be grouped
				// and ordered.
				string log = "[RULE] - " + Time.frameCount + "\t";
				// Source and target are cast with as, so both must be GameObjects; any other
				// object gives null here and reading name throws.
				log += " source: " + (source as GameObject).name + "\t";
				log += " target: " + (target as GameObject).name + "\n";
				// Adds the rule's valueStr and name on their own lines below the source and
				// target.
				log += " " + rule.valueStr + "'\n - " + rule.name + "\n";
				
				Debug.Log(log);
			}
        }
    }
	
	/// <summary>
	/// Logs every status on the target's and the source's RulesHandle, one block per handle, while
	/// debugRulesLogging is on.
	/// </summary>
	public class DUMP_STATUSES : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
		{
			if (GameManager.Instance.Debug.debugRulesLogging) {
				// Direct casts throw InvalidCastException if either argument is not a GameObject.
				GameObject targetGameObject = (GameObject)target;
				GameObject sourceGameObject = (GameObject)source;
				RulesHandle targetRulesHandle = targetGameObject.GetComponent<RulesHandle>();
				RulesHandle casterRulesHandle = sourceGameObject.GetComponent<RulesHandle>();
				// Target comes first in the dump; when source and target are the same object its
				// handle is added and logged twice.
				List<RulesHandle> rulesHandles = new List<RulesHandle>();
				// Objects without a RulesHandle are skipped rather than logged.
				if (targetRulesHandle != null) {
					rulesHandles.Add (targetRulesHandle);	
				}
				
				if (casterRulesHandle != null) {
					rulesHandles.Add (casterRulesHandle);	
				}
				foreach (RulesHandle rulesHandle in rulesHandles) {
					Rules.RulesMixin rulesMixin = rulesHandle.RulesMixin;
					Debug.Log("[STATUSES] Object - " + Time.frameCount + " " + rulesHandle.gameObject.name);
					
					foreach (Rules.StatusInstance s in rulesMixin.StatusList) {
						Debug.Log("[STATUSES] - " + Time.frameCount + " " + s.status.name);
					}
					// A separator line closes each handle's block so lists from several objects
					// stay readable.
					Debug.Log("[STATUSES] ------------------------------------");			
				}
			}
        }
    }
	
	/// <summary>
	/// Marks the target as the race winner and every other player as a loser by giving each one a
	/// status looked up by name.
	/// </summary>
	public class CROSSED_FINISH_LINE_FIRST : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			GameObject winningPlayer = target as GameObject;
			
			// Both statuses are looked up by fixed names each time, so rule data must define
			// statuses named "winner" and "loser".
			Rules.Status winnerStatus = Rules.RulesManager.Instance().GetByName<Rules.Status>("winner");
			Rules.Status loserStatus = Rules.RulesManager.Instance().GetByName<Rules.Status>("loser");
			
			// The rule's source is passed as the status caster and the player as the target; -1 is
			// passed as the last argument for both statuses.
			winningPlayer.GetComponent<RulesHandle>().RulesMixin.AddStatus(winnerStatus, source, winningPlayer, -1);
			
			// Reference comparison with the winner skips only that one object, so with three or
			// more players every non-winner gets the loser status.
			foreach (GameObject player in LevelManager.Instance.Players) {
				if (winningPlayer != player) {
					player.GetComponent<RulesHandle>().RulesMixin.AddStatus(loserStatus, source, player, -1);	
				}
			}
        }
    }
	
	/// <summary>
	/// Records the finish time and corrects it for how far the player had already run past the
	/// finish event node when the rule fired.
	/// </summary>
	public class RECORD_PLAYER_TIME : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// convert to FET
			float fet = LevelManager.Instance.MainPlayer.GetComponent<GameplayStatTracker>().GetTimeScore();
			if (GameManager.Instance.Debug.debugRulesLogging) {
				Debug.Log("[TIME CHECK] - " + Time.frameCount + " ' target: " + (target as GameObject).name + " " + fet);
			}
			// Target must be the player GameObject and source the GameObject holding the EventNode
			// at the finish line.
			GameObject playerGameObject = (GameObject) target;
			
			float totalDistTravelled = playerGameObject.GetComponent<MovementController>().TotalDistanceTravelled;
			GameObject eventNodeGameObject = source as GameObject;
			float eventNodeDist = eventNodeGameObject.GetComponent<EventNode>().dist;
			
			// Worked example: total distance 1030 and node distance 1000 give 30 units travelled
			// past the finish.
			float distancePastEvent = totalDistTravelled - eventNodeDist;
			
			float currentSpeed = playerGameObject.GetComponent<MovementController>().SpeedModel.GetCurrentSpeed();
			// At a speed of 15 the 30 units become 2 seconds, which is taken off the time score:
			// 62.4 becomes 60.4. A speed of 0 gives an infinite or NaN float here, not an
			// exception.
			float timeAdjustment = distancePastEvent / currentSpeed;						
			
			// The corrected value replaces the main player's time score, so any later read of the
			// score sees the adjusted time.
			LevelManager.Instance.MainPlayer.GetComponent<GameplayStatTracker>().ResetTimeScore(fet - timeAdjustment);
			
			// Only a non-main player is stopped by forcing its speed to zero; the main player
			// keeps moving.
			if (playerGameObject != LevelManager.Instance.MainPlayer) {
				playerGameObject.GetComponent<MovementController>().OverrideSpeed = 0f;
			}
			
			// Two events are logged: the raw time at the player's actual distance, then the
			// corrected time at the finish node's distance.
			Dictionary<string, object> eventInfo = new Dictionary<string, object>();
			eventInfo.Add("FET", fet);
			
			LevelEventTracker levelEventTracker = playerGameObject.GetComponent<LevelEventTracker>();
			levelEventTracker.AddLevelEvent("finish_time", totalDistTravelled, eventInfo);
			// A new dictionary is built for the second event so the first event's info is not
			// overwritten.
			eventInfo = new Dictionary<string, object>();
			eventInfo.Add("FET", fet - timeAdjustment);
			levelEventTracker.AddLevelEvent("finish_time_adjusted", totalDistTravelled - distancePastEvent, eventInfo);

			
        }
    }
	
	/// <summary>
	/// Starts the race: the level-start callback runs first, then the start gates open.
	/// </summary>
	public class START_GAMEPLAY : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			LevelManager.Instance.GetCallbacks<CommonLevelManagerCallbacks>().levelEvent_OnLevelStart();
			SceneController.Instance.OpenStartGates();
        }
    }
	
	/// <summary>
	/// Overwrites the target's time score with the numeric value argument rather than the rule's
	/// affectValue.
	/// </summary>
	public class SetTimeScore : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			(target as GameObject).GetComponent<GameplayStatTracker>().ResetTimeScore (value);
        }
    }
	
	/// <summary>
	/// When the session uses usingUllr and the rule's source is the main player, acts as if the
	/// player had tapped to start.
	/// </summary>
	public class CHECK_FOR_AUTO_START : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// Source is compared by reference to the main player, so the rule does nothing for
			// other players.
			if (GameManager.Instance.SessionData.raceSetupData.usingUllr && source == LevelManager.Instance.MainPlayer) {
				GameObject player = (GameObject)source;
				// The tap_start event is fired on the player's own rules handle with the player as
				// both source and target, then the same event goes to the tutorial manager.
				player.GetComponent<RulesHandle>().FireEvent ("tap_start", player, player);
				Tutorial.TutorialManager.TrySendEvent ("tap_start");
			}
        }
    }
		
	/// <summary>
	/// Returns the player named by source to normal gameplay and hides the rewind status UI that
	/// REWIND_ACTIVATED shows.
	/// </summary>
	public class RESTORE_GAMEPLAY : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// Source, not target, is the player here; its GameplayLogicHandler does the restore.
			GameObject playerGameObject = source as GameObject;

			GameplayLogicHandler gameplayLogicHandler = playerGameObject.GetComponent<GameplayLogicHandler>();
			gameplayLogicHandler.RestoreGameplay();

			// Every element tagged "gameplay_status_rewind" is hidden, matching the set that
			// REWIND_ACTIVATED turns on.
			UIElementTag[] elWaxing = UIElementTag.GetElements("gameplay_status_rewind").ToArray();
			
			foreach(UIElementTag e in elWaxing)
			{
				e.gameObject.SetActive(false);
			} 
        }
    }
	
	/// <summary>
	/// Shows or hides the object named "HUD" according to the rule's affectValue.
	/// </summary>
	public class SHOW_HUD : Rules.IAffectCallback
    {
		/// <summary>
		/// Static, so one cached HUD reference is shared by every call and every scene.
		/// </summary>
		private static GameObject hudGameObject;
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
		{
			// The reference is kept so the HUD can be found again after it has been hidden.
			if (hudGameObject == null) {
				hudGameObject = GameObject.Find("HUD");
			}
			// Only an affectValue of exactly 1 shows the HUD; 0, 2 or any other value hides it.
			if (rule.affectValue == 1) {
				hudGameObject.SetActive(true);
			} else {
				hudGameObject.SetActive(false);
			}
        }
    }
	
	
    /// <summary>
    /// Enables input on the touch receiver for the channel given by affectValue, truncated to an
    /// int (2.9 becomes 2).
    /// </summary>
    public class ENABLE_INPUT : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			EasyTouchInputReceiver.Instance.EnableInput( (int)rule.affectValue );
        }
    }
	
    /// <summary>
    /// Mirror of ENABLE_INPUT: disables input for the int channel taken from affectValue.
    /// </summary>
    public class DISABLE_INPUT : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			EasyTouchInputReceiver.Instance.DisableInput( (int)rule.affectValue );
        }
    }
	
	/// <summary>
	/// Switches the target player's movement behaviour to the one named by rule.valueStr.
	/// </summary>
	public class SET_MOVEMENT_BEHAVIOUR : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			GameObject playerGameObject = target as GameObject;
			MovementController movementController = playerGameObject.GetComponent<MovementController>();
			
			// The name-to-type table maps the rule text to a behaviour type, which then selects
			// the controller's own instance of that behaviour.
			Dictionary<string, System.Type> behaviourTypeByString = MovementBehaviour.MovementBehaviourTypes.GetTypesByName();
			System.Type type = null;
			// TryGetValue leaves type null when the name is unknown, so an unmatched valueStr
			// changes nothing and raises no error.
			behaviourTypeByString.TryGetValue (rule.valueStr, out type);
			
			if (type != null) {
				movementController.SetMovementBehaviour (movementController.MovementBehavioursByType [type]);
			}
        }
    }
	
	/// <summary>
	/// ENACTER FOR RULE: - spawn object - 
	/// 
	/// NOTE - the target of a rule is ALWAYS a game object and is essential for the rule to play out correctly.
	/// NOTE - in this specific instance the rule will spawn an object PARENTED to the object in the TARGET.
	/// 
	/// </summary>
	public class SPAWN_OBJECT : Rules.IAffectCallback
    {
        /// <summary>
        /// Spawns the rules object named by valueStr at the target's position and rotation, with
        /// source passed as the spawning object.
        /// </summary>
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// this is the object that we are going to spawn
			Rules.Object obj = Rules.RulesManager.Instance().GetByName<Rules.Object>(rule.valueStr);
			// When the lookup returns null, nothing is spawned and no error is raised.
			if (obj != null) {
				// the root game object is responsible for the spawn. 
				Utilities.WorldObjectHelpers.SpawnObject(source as GameObject, obj.gameObjectName, obj, (target as GameObject).transform.position, (target as GameObject).transform.rotation);
			}
        }
    }
	
	/// <summary>
	/// Activates the next level node on the layer named by valueStr; an unknown layer name throws
	/// inside GetLayer.
	/// </summary>
	public class ACTIVATE_NEXT_LEVEL_PREFAB : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			LevelManager.Instance.ActivateNextNode(GetLayer(rule.valueStr));
        }
    }
	
	/// <summary>
	/// Deactivates a level node on the layer named by valueStr, resolved through GetLayer like the
	/// activate action.
	/// </summary>
	public class DEACTIVATE_LAST_LEVEL_PREFAB : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			LevelManager.Instance.DeactivateNode(GetLayer (rule.valueStr));
        }
    }
	
	/// <summary>
	/// Completes the current level through the common level-manager callbacks; no rule parameters
	/// are read.
	/// </summary>
	public class END_MISSION : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			LevelManager.Instance.GetCallbacks<CommonLevelManagerCallbacks>().OnLevelComplete();
        }
    }
	
	/// <summary>
	/// Hands the start tap to the target's GameplayLogicHandler.
	/// </summary>
	public class TAP_FOR_START : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			GameplayLogicHandler gameplayLogicHandler = (target as GameObject).GetComponent<GameplayLogicHandler>();
			gameplayLogicHandler.HandleStart();
        }
    }
		
	/// <summary>
	/// Prepares a jump: the player is the caster of the status that owns this rule, and source is
	/// the object holding the GameplayLogicHandler.
	/// </summary>
	public class TAP_FOR_JUMP : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// context.parentStatus must be set, so this action only works from rules that belong
			// to a status.
			GameObject player = (GameObject)context.parentStatus.caster;
			GameObject gpLogicHandlerObject = (GameObject)source;
			GameplayLogicHandler gameplayLogicHandler = gpLogicHandlerObject.GetComponent<GameplayLogicHandler>();

			gameplayLogicHandler.HandlePrepForJump(player);
        }
    }
	
	/// <summary>
	/// Same pattern as TAP_FOR_JUMP but prepares a lunge for the status caster.
	/// </summary>
	public class TAP_FOR_LUNGE : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			GameObject player = (GameObject)context.parentStatus.caster;
			GameObject gpLogicHandlerObject = (GameObject)source;
			GameplayLogicHandler gameplayLogicHandler = gpLogicHandlerObject.GetComponent<GameplayLogicHandler>();

			gameplayLogicHandler.HandlePrepForLunge(player);
        }
    }
	
	/// <summary>
	/// Same pattern as TAP_FOR_JUMP but prepares a start boost for the status caster.
	/// </summary>
	public class TAP_FOR_START_BOOST : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			GameObject player = (GameObject)context.parentStatus.caster;
			GameObject gpLogicHandlerObject = (GameObject)source;
			GameplayLogicHandler gameplayLogicHandler = gpLogicHandlerObject.GetComponent<GameplayLogicHandler>();

			gameplayLogicHandler.HandlePrepForStartBoost(player);
        }
    }
	
	
	/// <summary>
	/// Passes valueStr to the target player's MovementController as the curve movement context.
	/// </summary>
	public class SET_CURVE_CONTEXT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameObject player = (GameObject) target;
			MovementController movementController = player.GetComponent<MovementController>();
			movementController.SetCurveMovementContext (rule.valueStr);	
		}
	}
	
	/// <summary>
	/// Starts curve movement on the target player, using valueStr and the EventNode on the source
	/// object; source must carry an EventNode.
	/// </summary>
	public class START_CURVE_BEHAVIOURS : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameObject player = (GameObject) target;
			MovementController movementController = player.GetComponent<MovementController>();
			
			movementController.StartCurveMovementBehaviours (rule.valueStr, (source as GameObject).GetComponent<EventNode>());
		}
	}
	
	/// <summary>
	/// ENACTER FOR RULE: - tap for turn -
	/// 
	/// use for finding out which direction the player is wanting to turn. this happens first.
	/// the event 'prepForExitTurn is triggered on the GameplayEventEnd node at the completion of thie rule.
	/// 
	/// NOTE - the target of a rule is ALWAYS a game object and is essential for the rule to play out correctly.
	/// 
	/// </summary>
	public class TAP_FOR_TURN : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// the player that decided to do the turning
			GameObject player = (GameObject)context.parentStatus.caster;
			
			// the object that has a handler for the player interactions
			GameObject gpLogicHandlerObject = (GameObject)source;
			
			// the actual handler grabbed from the object
			GameplayLogicHandler gameplayLogicHandler = gpLogicHandlerObject.GetComponent<GameplayLogicHandler> ();
			
			// setup the gameplay logic handler for a turn
			
			/*
			 * Update the status of the player and what the input is saying about what turning behaviour it should partake in.
			 */
					
			gameplayLogicHandler.HandleStartTurn(player);
			
			// The SceneNode is taken from the root of the player's hierarchy, so the player must
			// sit under a root that has one.
			SceneNode ren = player.transform.root.gameObject.GetComponent<SceneNode>();

			// The end node is looked up from the player's own EventNode, and it is triggered only
			// after HandleStartTurn has set up the turn.
			EventNode end = ren.GetGameplayEventEndNode(player.GetComponent<EventNode>());
			// The handler object, not the player, is passed to the end node's trigger.
			end.Trigger(gpLogicHandlerObject, "event_prepForExitTurn");
        }
    }
	
	/// <summary>
	/// ENACTER FOR RULE: - release for turn exit -
	/// 
	/// use for finding out which direction the player is wanting to turn. this happens first.
	/// 
	/// When the tap is released this event should handle the exit of the turn behaviours, including any sort of 'cancel' 
	/// or 'commit' functionality
	/// 
	/// NOTE - the target of a rule is ALWAYS a game object and is essential for the rule to play out correctly.
	/// 
	/// </summary>
	public class RELEASE_FOR_TURN_EXIT : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// the player that decided to do the turning
			GameObject player = (GameObject)context.parentStatus.caster;
			
			// the object that has a handler for the player interactions
			GameObject gpLogicHandlerObject = (GameObject)source;
			
			// the actual handler grabbed from the object
			GameplayLogicHandler gameplayLogicHandler = gpLogicHandlerObject.GetComponent<GameplayLogicHandler> ();
			gameplayLogicHandler.HandleExitTurn(player);
        }
    }
	
	
	
	/// <summary>
	/// ENACTER FOR RULE: - no action in turn -
	/// 
	/// Rule that runs when the user indicates they neither want to go left, right, or straight
	/// 
	/// The event 'prepForExitTurn' is triggered on the event node that this rules are attached to.
	/// 
	/// NOTE - the target of a rule is ALWAYS a game object and is essential for the rule to play out correctly.
	/// 
	/// </summary>
	public class NO_ACTION_IN_TURN : Rules.IAffectCallback {
		/// <summary>
		/// Roles are the reverse of TAP_FOR_TURN: target is the player and source is the object
		/// holding the event node.
		/// </summary>
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			// the player that decided to do the turning
			GameObject player = (GameObject) target;
			
			// Passed to HandleNoActionInTurn and also used to find the SceneNode and the end node.
			GameObject eventNodeHolderGameObject = (GameObject)source;
			
			// the actual handler grabbed from the object
			GameplayLogicHandler gameplayLogicHandler = player.GetComponent<GameplayLogicHandler>();
			
			// exit back to a straight path
			gameplayLogicHandler.HandleNoActionInTurn(eventNodeHolderGameObject);
			
			// The end node is found from the source's root SceneNode and triggered with the
			// player, the reverse of TAP_FOR_TURN, which passes the handler object.
			SceneNode ren = eventNodeHolderGameObject.transform.root.gameObject.GetComponent<SceneNode>();

			EventNode end = ren.GetGameplayEventEndNode(eventNodeHolderGameObject.GetComponent<EventNode>());
			end.Trigger(player, "event_prepForExitTurn");
		}
	}
	
	/// <summary>
	/// Exits the turn through the target player's handler, but passes the status caster as the
	/// turning player.
	/// </summary>
	public class MISSED_TURN_EXIT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameObject player = (GameObject) target;
			GameObject caster = (GameObject)context.parentStatus.caster;
			GameplayLogicHandler gameplayLogicHandler = player.GetComponent<GameplayLogicHandler>();
			gameplayLogicHandler.HandleExitTurn(caster);
		}	
	}

	/// <summary>
	/// Fires a turn event on the target chosen by the name of the status that owns this rule.
	/// </summary>
	public class SET_TURN_DIRECTION : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			GameObject player = (GameObject) target;
			RulesHandle rulesHandle = player.GetComponent<RulesHandle>();
			// Names are compared exactly and case-sensitively: "turnLeft" fires inLeftTurn,
			// "turnRight" fires inRightTurn, and any other name logs an error and fires nothing.
			string turnStatus = context.parentStatus.status.name;
			if (turnStatus.Equals ("turnLeft")) {
				// The target is passed as both the event source and the event target.
				rulesHandle.FireEvent("inLeftTurn", target, target);
				
			} else if (turnStatus.Equals ("turnRight")) {
				rulesHandle.FireEvent("inRightTurn", target, target);
				
			} else {
				Debug.LogError ("which status is calling this rule affect? "+turnStatus);	
			}
		}	
	}
	
	/// <summary>
	/// ENACTER FOR RULE: - set turn direction right -
	/// 
	/// This rule is called ONLY when the player HAS NOT collided with a turning zone, and ONLY when the user is setting the 
	/// state of the turn status to RIGHT. This simply emits an 'inLeftTurn' event to the player's rules handler which the 
	/// player will subsequently handle via the EVENT handling rules to determine what the player should 'do'
	/// 
	/// NOTE - the target of a rule is ALWAYS a game object and is essential for the rule to play out correctly.
	/// 
	/// </summary>
	public class SET_TURN_DIRECTION_RIGHT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			GameObject player = (GameObject) target;
			RulesHandle rulesHandle = player.GetComponent<RulesHandle>();
			rulesHandle.FireEvent("inLeftTurn", target, target);
		}	
	}

	/// <summary>
	/// ENACTER FOR RULE: - set turn direction left -
	/// 
	/// This rule is called ONLY when the player HAS NOT collided with a turning zone, and ONLY when the user is setting the 
	/// state of the turn status to LEFT. This simply emits an 'inRightTurn' event to the player's rules handler which the 
	/// player will subsequently handle via the EVENT handling rules to determine what the player should 'do'
	/// 
	/// NOTE - the target of a rule is ALWAYS a game object and is essential for the rule to play out correctly.
	/// 
	/// </summary>
	public class SET_TURN_DIRECTION_LEFT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			GameObject player = (GameObject) target;
			RulesHandle rulesHandle = player.GetComponent<RulesHandle>();
			rulesHandle.FireEvent("inRightTurn", target, target);
		}	
	}
	
	
	/// <summary>
	/// ENACTER FOR RULE: - jump launch -
	/// 
	/// This is NOT the intentional jump that the player does. This rule handles the ACTUAL gameplay jump that the user sees
	/// 
	/// NOTE - the target of a rule is ALWAYS a game object and is essential for the rule to play out correctly.
	/// 
	/// </summary>
	public class JUMP_LAUNCH : Rules.IAffectCallback {
		/// <summary>
		/// Target is the player whose handler performs the jump; source is passed to HandleJump.
		/// </summary>
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			// the player
			GameObject player = (GameObject)target;
			
			// the object that has a handler for the player interactions
			GameObject gpLogicHandlerObject = (GameObject)source;
			
			// the actual handler grabbed from the object
			GameplayLogicHandler gameplayLogicHandler = player.GetComponent<GameplayLogicHandler> ();
			
			Debug.DrawRay(player.transform.position, player.transform.up * 5f, Color.white, 10f);
			
			gameplayLogicHandler.HandleJump(gpLogicHandlerObject);
		}	
	}
	/// <summary>
	/// Performs the lunge with the target player's handler and passes the source object to it.
	/// </summary>
	public class PERFORM_LUNGE : Rules.IAffectCallback {
		public void Execute( object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)  {

			GameObject player = (GameObject)target;
			GameObject gpLogicHandlerObject = (GameObject)source;
			GameplayLogicHandler gameplayLogicHandler = player.GetComponent<GameplayLogicHandler>();

			gameplayLogicHandler.HandleLunge(gpLogicHandlerObject);
		}	
	}
	
	/// <summary>
	/// Performs the start boost with the target player's handler and passes the source object to
	/// it.
	/// </summary>
	public class PERFORM_START_BOOST : Rules.IAffectCallback {
		public void Execute( object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)  {
			
			GameObject player = (GameObject)target;
			GameObject gpLogicHandlerObject = (GameObject)source;
			GameplayLogicHandler gameplayLogicHandler = player.GetComponent<GameplayLogicHandler>();

			gameplayLogicHandler.HandleStartBoost(gpLogicHandlerObject);
		}	
	}
	
	/// <summary>
	/// Moves to the scene named by valueStr through GameManager, with false as the second argument.
	/// </summary>
	public class TRANSITION_SCREEN : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameManager.Instance.TransitionScene(rule.valueStr, false);	
		}
	}
	
	/// <summary>
	/// Loads the scene named by valueStr additively, so the current scene stays loaded under it.
	/// </summary>
	public class TRANSITION_OVERLAY : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameManager.Instance.LoadSceneAdditive(rule.valueStr);		
		}
	}
	
	/// <summary>
	/// Shows the localised string whose key is valueStr as the HUD alert; with no HUD instance the
	/// rule does nothing.
	/// </summary>
	public class UI_ALERT_MESSAGE : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			PlayerHUD playerHUD = PlayerHUD.instance;
			if (playerHUD != null) {
				playerHUD.SetAlertMessage(LocManager.Instance.GetLocString(rule.valueStr));
			}
		}	
	}
	
	/// <summary>
	/// Changes game speed, preferring the rule's keyed affect data over the value argument.
	/// </summary>
	public class CHANGE_GAME_SPEED : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			// With affectData the "speed" and "transitionTime" keys are both read; without it
			// value is the speed over a fixed 0.2 transition, so value 0.5 gives
			// AdjustGameSpeed(0.5, 0.2).
			if (rule.affectData != null) {
				float speed = rule.affectData.Get("speed").GetFloat();
				float transitionTime = rule.affectData.Get ("transitionTime").GetFloat();
				SceneController.Instance.AdjustGameSpeed(speed, transitionTime);	
			} else {
				SceneController.Instance.AdjustGameSpeed(value, 0.2f);
			}
			
		}	
	}
	
	/// <summary>
	/// Stores a checkpoint through the target player's handler for a later rewind.
	/// </summary>
	public class RECORD_CHECKPOINT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameObject player = (GameObject)target;
			GameplayLogicHandler handler = player.GetComponent<GameplayLogicHandler>();
			handler.RecordCheckpoint();
		}	
	}
	
	/// <summary>
	/// Starts the countdown on the handler on the source object, with extra messages taken from
	/// valueStr.
	/// </summary>
	public class COUNTDOWN_ACTIVATED : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameObject gpHandlerObject = (GameObject)source;
			GameplayLogicHandler handler = gpHandlerObject.GetComponent<GameplayLogicHandler>();
			
			// Split on commas: "A,B" gives two messages, and an empty valueStr gives one empty
			// string, not an empty array.
			string[] extraMessages = rule.valueStr.Split(',');
			
			handler.StartCountdown( extraMessages );
		}	
	}
	
	/// <summary>
	/// Asks the scene controller to try the flow action; no rule parameters are read.
	/// </summary>
	public class ATTEMPT_FLOW : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			SceneController.Instance.AttemptFlow();	
		}	
	}
	
	/// <summary>
	/// Asks the scene controller to try a rewind; no rule parameters are read.
	/// </summary>
	public class ATTEMPT_REWIND : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			SceneController.Instance.AttemptRewind();	
		}
	}
	
	/// <summary>
	/// Rewinds the target player to its last checkpoint and shows the rewind status UI.
	/// </summary>
	public class REWIND_ACTIVATED : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameObject playerGameObject = (GameObject)target;
			GameplayLogicHandler player = playerGameObject.GetComponent<GameplayLogicHandler>();
			string[] extraMessages = rule.valueStr.Split(',');
			
			// Every element tagged "gameplay_status_rewind" is shown here; RESTORE_GAMEPLAY hides
			// the same set.
			UIElementTag[] elSegmentCollision = UIElementTag.GetElements("gameplay_status_rewind").ToArray();
			foreach(UIElementTag e in elSegmentCollision)
			{
				e.gameObject.SetActive(true);
			}
			
			// The comma-split valueStr is passed to the rewind in the same form
			// COUNTDOWN_ACTIVATED uses.
			player.RewindToCheckpoint(extraMessages);
		}
	}
	
	/// <summary>
	/// Switches the gameplay camera policy for the main player only, whatever the rule's target.
	/// </summary>
	public class CHANGE_CAMERA_POLICY : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			// "PREVIOUS" is a reserved word that returns to the prior policy; any other value is a
			// policy name to look up.
			if( rule.valueStr.Equals( "PREVIOUS" ) )
			{
				LevelManager.Instance.GameplayCamera.SwitchToPreviousCameraPolicy( LevelManager.Instance.MainPlayer );
			}
			else
			{
				Rules.CameraPolicy policy = Rules.RulesManager.Instance().GetByName<Rules.CameraPolicy>(rule.valueStr);
				// An unknown policy name leaves the camera unchanged.
				if (policy != null) {
					LevelManager.Instance.GameplayCamera.SwitchToCameraPolicy(policy, LevelManager.Instance.MainPlayer);
				}
			}
			
			// At quality level 0 the "raceCam" policy also gets a far clip plane of 100; this runs
			// whether or not the lookup found a policy.
			if(QualitySettings.GetQualityLevel()==0 && rule.valueStr.Equals("raceCam"))
			{
				LevelManager.Instance.GameplayCamera.camera.farClipPlane = 100;
			}
		}
	}
	
	/// <summary>
	/// Gives the finishing status to the main player and to one other player, and triggers a photo
	/// finish when they are close.
	/// </summary>
	public class SETUP_FINISH_PRESENTATION : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			GameObject mainPlayer = LevelManager.Instance.MainPlayer;
			GameObject secondPlayer = null;
			// With more than two players, secondPlayer ends up as the last non-main player in the
			// list.
			foreach (GameObject playerGameObject in LevelManager.Instance.Players) {
				if (playerGameObject != mainPlayer) {
					secondPlayer = playerGameObject;
				}
			}
						
			// The status must exist under the name "finishingRace"; each player is both caster and
			// target of its own status.
			Rules.Status finishingStatus = Rules.RulesManager.Instance().GetByName<Rules.Status>("finishingRace");
			
			// add to first player
			mainPlayer.GetComponent<RulesHandle>().RulesMixin.AddStatus(finishingStatus, mainPlayer, mainPlayer, -1);
			
			if (secondPlayer != null) {
				
				float dist1 = mainPlayer.GetComponent<MovementController>().TotalDistanceTravelled;
				float dist2 = secondPlayer.GetComponent<MovementController>().TotalDistanceTravelled;
				float WARRANTY_BURN_PHOTO_FINISH_IN_METERS = 5;
				// Example: distances 1000 and 1003.5 differ by 3.5, under the 5-unit limit, so the
				// game slows to 0.25 speed over 0.2 and both players get the PhotoFinish animation
				// input; a gap of 6 skips this.
				if (Mathf.Abs(dist2-dist1) < WARRANTY_BURN_PHOTO_FINISH_IN_METERS ) {
					// but is also photoFinish
					SceneController.Instance.AdjustGameSpeed(0.25f, 0.2f);	
					
					mainPlayer.GetComponent<AnimationController>().ForceInput<bool>("PhotoFinish", true);
					secondPlayer.GetComponent<AnimationController>().ForceInput<bool>("PhotoFinish", true);
				}
				
				// add to second player
				secondPlayer.GetComponent<RulesHandle>().RulesMixin.AddStatus(finishingStatus, secondPlayer, secondPlayer, -1);
			}
			
		}
	}
	
	/// <summary>
	/// Sets a HUD label from four keyed values in affectData.
	/// </summary>
	public class SET_LABEL : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			PlayerHUD playerHUD = PlayerHUD.instance;
			
			// Rules using this action need affectData with "identifier", "text", "colour" and
			// "duration" keys, and a HUD instance must exist.
			var identifier = rule.affectData.Get("identifier").GetString();
			var text = rule.affectData.Get("text").GetString();
			var colour = rule.affectData.Get("colour").GetString();
			var duration = rule.affectData.Get("duration").GetFloat();
			
			playerHUD.SetLabelString(identifier, text, colour, duration);
		}	
	}
	
	/// <summary>
	/// Shows the HUD element named by valueStr when a HUD exists.
	/// </summary>
	public class SHOW_HUD_ELEMENT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			PlayerHUD playerHUDElement = PlayerHUD.instance;
			if(playerHUDElement != null)
			{
				playerHUDElement.ShowElement(rule.valueStr);
			}
			// Boost indicators are refreshed even when there is no HUD instance.
			SceneController.Instance.RefreshBoostIndicators();
		}	
	}
	
	/// <summary>
	/// Hides the HUD element named by valueStr when a HUD exists, then refreshes boost indicators
	/// either way.
	/// </summary>
	public class HIDE_HUD_ELEMENT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			PlayerHUD playerHUDElement = PlayerHUD.instance;
			if(playerHUDElement != null)
			{
				playerHUDElement.HideElement(rule.valueStr);
			}
			SceneController.Instance.RefreshBoostIndicators();
		}	
	}
	
	/// <summary>
	/// Leaves the game scene through LevelManagerCallbacks rather than the
	/// CommonLevelManagerCallbacks used by END_MISSION and START_GAMEPLAY.
	/// </summary>
	public class TRANSITION_FROM_GAME_SCENE : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			LevelManager.Instance.GetCallbacks<LevelManagerCallbacks>().OnLeaveGameScene();
		}	
	}
	
	
	/// <summary>
	/// Adds the status named by valueStr to the target, with source as the caster, through the
	/// target's rules mixin.
	/// </summary>
	public class ADD_STATUS_BY_NAME : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			string statusName = rule.valueStr;
			Rules.Status status = Rules.RulesManager.Instance().GetByName<Rules.Status>(statusName);
			
			// Unlike CROSSED_FINISH_LINE_FIRST, this passes only three arguments to AddStatus,
			// with no -1.
			Rules.RulesManager.GetRulesMixin(target).AddStatus(status, source, target);
		}	
		
	}
	
    public class DISABLE_ALL_UI : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
        }
    }
	
    public class ENABLE_UI : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
        }
    }
	
    /// <summary>
    /// Increments a trigger count keyed by the loaded scene's name and valueStr, so the same event
    /// name counts separately in each scene.
    /// </summary>
    public class SAVE_RULE_EVENT : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			RulesEventsTracker.Instance.IncrementTriggerCount(Application.loadedLevelName, rule.valueStr);
        }
    }
	
	/// <summary>
	/// Activates every UI element tagged with valueStr.
	/// </summary>
	public class ENABLE_UI_OBJECT : Rules.IAffectCallback
	{
		public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
		{
			List<UIElementTag> UIElementTagArr = UIElementTag.GetElements(rule.valueStr);
			// A null list logs an error and stops; an empty list just loops zero times without
			// logging.
			if (UIElementTagArr == null) {
				Debug.LogError ("Could not find any object named : " + rule.valueStr);
				return;
			}
			// The count is read once before the loop.
			for (int i = 0, c = UIElementTagArr.Count; i < c; i++) {
				UIElementTagArr[i].gameObject.SetActive (true);
			}
		}
	}
	
	/// <summary>
	/// Mirror of ENABLE_UI_OBJECT: deactivates every element tagged with valueStr.
	/// </summary>
	public class DISABLE_UI_OBJECT : Rules.IAffectCallback
	{
		public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
		{
			List<UIElementTag> UIElementTagArr = UIElementTag.GetElements(rule.valueStr);
			if (UIElementTagArr == null) {
				Debug.LogError ("Could not find any object named : " + rule.valueStr);
				return;
			}
			for (int i = 0, c = UIElementTagArr.Count; i < c; i++) {
				UIElementTagArr[i].gameObject.SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// Points the first attention arrow in the scene at the first UI element tagged with valueStr.
	/// </summary>
	public class SET_ATTENTION_ARROW_TARGET : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			List<UIElementTag> UIElementTagArr = UIElementTag.GetElements(rule.valueStr);
			// Both a null and an empty list are rejected here, unlike ENABLE_UI_OBJECT, because
			// the first element is read below.
			if (UIElementTagArr == null || UIElementTagArr.Count == 0) {				
				Debug.LogError ("Could not find any object named : "+rule.valueStr);
				return;
			}
			else if (AttentionArrow.AttentionArrowInstances.Count == 0) {				
				Debug.LogError ("There are no attention arrows in the scene!");
				return;
			}
			// Only the first arrow and the first tagged element are used; others are ignored.
			AttentionArrow.AttentionArrowInstances[0].gameObject.SetActive(true);
			AttentionArrow.AttentionArrowInstances[0].SetTarget(UIElementTagArr[0]);
        }
    }
	
	/// <summary>
	/// Adds every element tagged with valueStr to the scene's culling camera and turns off its
	/// UIDragCamera if it has one.
	/// </summary>
	public class ADD_HIGHLIGHT_OBJECT : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			// FindObjectOfType returns the first active CullingCamera it finds, so the rule
			// expects one per screen.
			CullingCamera cullingCamera = UnityEngine.Object.FindObjectOfType(typeof(CullingCamera)) as CullingCamera;
			if (cullingCamera == null) {
				Debug.LogError("There is no culling camera set for this screen");
				return;
			}
			
			List<UIElementTag> UIElementTagArr = UIElementTag.GetElements(rule.valueStr);
			if (UIElementTagArr == null) {
				Debug.LogError ("Could not find any object named : "+rule.valueStr);
				return;
			}
			for (int i = 0, c = UIElementTagArr.Count; i < c; i++) {
				cullingCamera.AddCulledObject(UIElementTagArr[i].gameObject);
				// Elements without a UIDragCamera are added to the camera unchanged.
				if (UIElementTagArr[i].GetComponent<UIDragCamera>() != null) {
					UIElementTagArr[i].GetComponent<UIDragCamera>().enabled = false;
				}
			}
        }
    }
	
	/// <summary>
	/// Reverse of ADD_HIGHLIGHT_OBJECT: removes each tagged element from the culling camera and
	/// turns its UIDragCamera back on.
	/// </summary>
	public class REMOVE_HIGHLIGHT_OBJECT : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			CullingCamera cullingCamera = UnityEngine.Object.FindObjectOfType(typeof(CullingCamera)) as CullingCamera;
			if (cullingCamera == null) {
				Debug.LogError("There is no culling camera set for this screen");
				return;
			}
			
			List<UIElementTag> UIElementTagArr = UIElementTag.GetElements(rule.valueStr);
			if (UIElementTagArr == null) {
				Debug.LogError ("Could not find any object named : "+rule.valueStr);
				return;
			}
			foreach (UIElementTag UIelementTag in UIElementTagArr) {
				cullingCamera.RemoveCulledObject(UIelementTag.gameObject);
				if (UIelementTag.GetComponent<UIDragCamera>() != null) {
					UIelementTag.GetComponent<UIDragCamera>().enabled = true;
				}
			}
        }
    }
	
	/// <summary>
	/// Turns the culling camera on; the objects it acts on are managed separately by
	/// ADD_HIGHLIGHT_OBJECT and REMOVE_HIGHLIGHT_OBJECT.
	/// </summary>
	public class ACTIVATE_HIGHLIGHT : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			CullingCamera cullingCamera = UnityEngine.Object.FindObjectOfType(typeof(CullingCamera)) as CullingCamera;
			if (cullingCamera == null) {
				Debug.LogError("There is no culling camera set for this screen");
				return;
			}
			
			cullingCamera.Activate();
        }
    }
	
	/// <summary>
	/// Turns the culling camera off without changing its list of objects.
	/// </summary>
	public class DEACTIVATE_HIGHLIGHT : Rules.IAffectCallback
    {
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			CullingCamera cullingCamera = UnityEngine.Object.FindObjectOfType(typeof(CullingCamera)) as CullingCamera;
			if (cullingCamera == null) {
				Debug.LogError("There is no culling camera set for this screen");
				return;
			}
			
			cullingCamera.Deactivate();
        }
    }
	
	/// <summary>
	/// Grants the achievement named by valueStr, passing 1 as the second argument; without an
	/// achievement manager nothing happens.
	/// </summary>
	public class ACHIEVEMENT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			if (Achievement.AchievementManager.Exists)
			{
				Achievement.AchievementManager.Instance.GrantAchievement(rule.valueStr, 1);
			}
		}
	}
	
	/// <summary>
	/// Stores affectValue as text under the progression key valueStr, then saves campaign data at
	/// once.
	/// </summary>
	public class SAVE_ONLINE : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			// The float is turned into text with ToString, so 3 becomes "3" and 2.5 becomes "2.5",
			// with the decimal separator of the current culture.
			GameManager.Instance.SavedData.CampaignData.SetProgressionValue(rule.valueStr, rule.affectValue.ToString());
			GameManager.Instance.SavedData.SaveCampaignData();
		}
	}
	
	/// <summary>
	/// Pauses achievement notifications when an achievement manager exists, otherwise does nothing.
	/// </summary>
	public class PAUSE_ACHIEVEMENT_NOTIFICATION : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			if (Achievement.AchievementManager.Exists)
			{
				Achievement.AchievementManager.Instance.PauseAchievementNotification();
			}
		}
	}
	
	/// <summary>
	/// Resumes achievement notifications when an achievement manager exists.
	/// </summary>
	public class UNPAUSE_ACHIEVEMENT_NOTIFICATION : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			if (Achievement.AchievementManager.Exists)
			{
				Achievement.AchievementManager.Instance.UnpauseAchievementNotification();
			}
		}
	}
	
	
	/// <summary>
	/// Turns on processing of achievement grants when a manager exists.
	/// </summary>
	public class GRANT_ACHEIVEMENTS_ENABLED : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			if (Achievement.AchievementManager.Exists)
			{
				Achievement.AchievementManager.Instance.EnableProcessAchievementGrants();
			}
		}
	}
	
	/// <summary>
	/// Turns off processing of achievement grants when a manager exists.
	/// </summary>
	public class GRANT_ACHIEVEMENTS_DISABLED : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			if (Achievement.AchievementManager.Exists)
			{
				Achievement.AchievementManager.Instance.DisableProcessAchievementGrants();
			}
		}
	}
	
	/// <summary>
	/// Sets a boost count to an exact value; GRANT_BOOSTS adds to the count instead.
	/// </summary>
	public class SET_BOOST_COUNT : Rules.IAffectCallback {
		private static Dictionary<string, int> kv;
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			PlayerData playerData = GameManager.Instance.SavedData.PersistentPlayerData;

            // The rule names "Flow", "Rewind", "Restart" and "Wax" map to the boost keys "f",
            // "rw", "rs" and "w"; "Ullr" goes through SetUllrs instead. Example: "Rewind" with
            // affectValue 3 sets boosts["rw"].Num to 3.
            switch(rule.valueStr)
            {
                case "Flow":
                    playerData.boosts["f"].Num = (int)rule.affectValue;
                    break;
                case "Rewind":
                    playerData.boosts["rw"].Num = (int)rule.affectValue;
                    break;
                case "Restart":
                    playerData.boosts["rs"].Num = (int)rule.affectValue;
                    break;
                case "Wax":
                    playerData.boosts["w"].Num = (int)rule.affectValue;
                    break;
				case "Ullr":
					playerData.SetUllrs( (int)rule.affectValue );
					break;
                // Any other name logs an error and changes no count.
                default:
                    Debug.LogError(String.Format("RulesAffect GRANT_BOOSTS: Bad Boost Name {0}", rule.valueStr));
                    break;
            }
		}
	}
	
	/// <summary>
	/// Adds affectValue, truncated to an int, to the boost named by valueStr, using the same
	/// name-to-key mapping as SET_BOOST_COUNT.
	/// </summary>
	public class GRANT_BOOSTS : Rules.IAffectCallback {		
		private static Dictionary<string, int> kw;
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			PlayerData playerData = GameManager.Instance.SavedData.PersistentPlayerData;
            switch(rule.valueStr)
            {
                case "Flow":
                    // Example: a count of 2 and an affectValue of 3 give 5; a negative affectValue
                    // lowers the count, and no limit is applied here.
                    playerData.boosts["f"].Num += (int)rule.affectValue;
                    break;
                case "Rewind":
                    playerData.boosts["rw"].Num += (int)rule.affectValue;
                    break;
                case "Restart":
                    playerData.boosts["rs"].Num += (int)rule.affectValue;
                    break;
                case "Wax":
                    playerData.boosts["w"].Num += (int)rule.affectValue;
                    break;
				case "Ullr":
					// Ullr changes go through ModifyUllrs rather than the boosts dictionary.
					playerData.ModifyUllrs( (int)rule.affectValue );
                    break;
                default:
                    Debug.LogError(String.Format("RulesAffect GRANT_BOOSTS: Bad Boost Name {0}", rule.valueStr));
                    break;
            }
		}	
	}
	
	/// <summary>
	/// Adds affectValue to the stored ticketCount, keeps it within the saved range, then refreshes
	/// the player bar.
	/// </summary>
	public class GIVE_TICKETS : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			int ticketCount = GameManager.Instance.SavedData.PersistentPlayerData.ticketCount;
			
			ticketCount += (int)rule.affectValue;
			
			// Example: a count of 4, a maximum of 5 and an affectValue of 3 give 7, clamped to 5;
			// an affectValue of -10 gives 0.
			ticketCount = Mathf.Clamp(ticketCount, 0, GameManager.Instance.SavedData.PersistentPlayerData.maxTicketCount);
			
			GameManager.Instance.SavedData.PersistentPlayerData.ticketCount = ticketCount;
			
			((Component)ModuleContext.GetModule("PlayerBar", true)).GetComponent<PlayerBarModule>().AutoPopulate();	
		}
	}
	
	/// <summary>
	/// Closes the gameplay popup named by valueStr through the scene controller.
	/// </summary>
	public class CLOSE_GAMEPLAY_POPUP : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			SceneController.Instance.CloseGameplayPopup(rule.valueStr);
		}	
	}
	
	/// <summary>
	/// Closes the popup named by valueStr in every global popup UI manager, then removes the
	/// overlay and popup of the same name from PopupManager.
	/// </summary>
	public class CLOSE_POPUP : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			for (int i = 0, c = TalviNia.PopupUIManager.GlobalUIPopupManagers.Count; i < c; i++) {
				TalviNia.PopupUIManager.GlobalUIPopupManagers[i].ClosePopupDialog(rule.valueStr);
			}
			PopupManager.Instance.RemoveOverlay(rule.valueStr);
			PopupManager.Instance.RemovePopup(rule.valueStr);
		}	
	}
	
	/// <summary>
	/// Drops all pending popup requests in PopupManager.
	/// </summary>
	public class CLEAR_POPUP_REQUESTS : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			PopupManager.Instance.ClearAllRequests();
		}	
	}
	
	/// <summary>
	/// Shows no ad itself; it only records in session data that a video should play and which zone
	/// key from valueStr to use.
	/// </summary>
	public class REQUEST_VIDEO_AD : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameManager.Instance.SessionData.adScreenSetup.playVideo = true;
			GameManager.Instance.SessionData.adScreenSetup.zoneKey = rule.valueStr;
		}	
	}
	
	/// <summary>
	/// Moves the tutorial forward along the branch named by valueStr.
	/// </summary>
	public class PROGRESS_TUTORIAL_BRANCH : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			Tutorial.TutorialManager.Instance.ProgressTutorialStepByBranch(rule.valueStr);
		}
	}
	
	/// <summary>
	/// Exports the current tutorial state through the tutorial manager.
	/// </summary>
	public class SAVE_TUTORIAL_DATA : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			Tutorial.TutorialManager.Instance.ExportTutorials();
		}
	}
	
	/// <summary>
	/// Redirects the transition button tagged with the rule's "object" value to the scene in its
	/// "scene" value.
	/// </summary>
	public class HIJACK_TRANSITION_BUTTON : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			List<UIElementTag> UIElementTagList = UIElementTag.GetElements(rule.data.Get("object"));
			
			// Only a null list is caught; the list needs at least one element, and only the first
			// tagged element is redirected.
			if (UIElementTagList == null) {
				Debug.LogError ("Count not find UIElementTag object with the tag : "+rule.data.Get("object"));
				return;
			}
			
			ScreenContext.Instance.OverrideTransitionData(UIElementTagList[0].gameObject, rule.data.Get ("scene"));
			
		}
	}
	
	/// <summary>
	/// Returns the transition button tagged with the "object" value to its normal transition data.
	/// </summary>
	public class RESTORE_TRANSITION_BUTTON : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			List<UIElementTag> UIElementTagList = UIElementTag.GetElements(rule.data.Get("object"));
			
			if (UIElementTagList == null) {
				Debug.LogError ("Count not find UIElementTag object with the tag : "+rule.data.Get("object"));
				return;
			}
			
			ScreenContext.Instance.RestoreTransitionData(UIElementTagList[0].gameObject);
		}
	}
	
	/// <summary>
	/// Builds the entry data for the next level from optional rule keys and hands it to the level
	/// setup.
	/// </summary>
	public class SETUP_NEXT_LEVEL : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			LevelEntryData entryData = new LevelEntryData();
			// A missing key gives an empty string instead of null, so campaign, node and mission
			// are never null.
			entryData.campaign = rule.data.GetMaybe("campaign") ?? string.Empty;
			entryData.node = rule.data.GetMaybe("node") ?? string.Empty;
			entryData.mission = rule.data.GetMaybe("mission") ?? string.Empty;
			GameLogicFunctions.SetupLevel(entryData);	
		}
	}
	
	/// <summary>
	/// Unlocks the item named by valueStr through the tutorial manager.
	/// </summary>
	public class UNLOCK : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			Tutorial.TutorialManager.Instance.Unlock(rule.valueStr);
		}
	}
	
	/// <summary>
	/// Sets campaign progress directly from valueStr: "7" gives 7, a null string gives 0, and
	/// non-numeric text throws FormatException.
	/// </summary>
	public class HACK_CAMPAIGN_LEVEL : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameManager.Instance.SavedData.CampaignData.myCampaignProgress = Convert.ToInt32(rule.valueStr);
		}
	}
	
	/// <summary>
	/// Sends the tutorial event named by valueStr.
	/// </summary>
	public class SEND_TUTORIAL_EVENT : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			Tutorial.TutorialManager.TrySendEvent(rule.valueStr);
		}
	}
	
	/// <summary>
	/// Pauses the first UIAnimationSequencer found in the scene, or logs an error when there is
	/// none.
	/// </summary>
	public class PAUSE_UI_ANIMATION_SEQUENCER : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			UIAnimationSequencer UIAnimationSeq = UnityEngine.Object.FindObjectOfType(typeof(UIAnimationSequencer)) as UIAnimationSequencer;
			
			if (UIAnimationSeq == null) {
				Debug.LogError ("There is no UIAnimationSequencer in this scene");
			}
			else {
				UIAnimationSeq.Pause(true);
			}
		}
	}
	/// <summary>
	/// Resumes the first UIAnimationSequencer found in the scene, or logs an error when there is
	/// none.
	/// </summary>
	public class UNPAUSE_UI_ANIMATION_SEQUENCER : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			UIAnimationSequencer UIAnimationSeq = UnityEngine.Object.FindObjectOfType(typeof(UIAnimationSequencer)) as UIAnimationSequencer;
			
			if (UIAnimationSeq == null) {
				Debug.LogError ("There is no UIAnimationSequencer in this scene");
			}
			else {
				UIAnimationSeq.Pause(false);
			}
		}
	}
	
	/// <summary>
	/// Records in session data which shop category and index to open; the "index" text must parse
	/// as an int or Convert throws.
	/// </summary>
	public class DIRECT_TO_SHOP_ITEM : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			SessionData.ItemShopScreenSetup setupData = new SessionData.ItemShopScreenSetup();
			setupData.category = rule.data.Get("category");
			setupData.index = Convert.ToInt32(rule.data.Get("index"));
			
			GameManager.Instance.SessionData.itemShopScreenSetup = setupData;
			
		}
	}
	
	/// <summary>
	/// Stops the music playlist through the audio manager.
	/// </summary>
	public class STOP_MUSIC : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			Audio.AudioManager.Instance.StopMusicPlaylist();
		}	
	}
	
	
	/// <summary>
	/// Calls a method named ScreenMessageReciever, with valueStr as its argument, on every
	/// component of the screen context's GameObject; DontRequireReceiver means nothing is logged
	/// when no component has it.
	/// </summary>
	public class SEND_SCREEN_MESSAGE : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			ScreenContext.Instance.gameObject.SendMessage("ScreenMessageReciever",rule.valueStr,SendMessageOptions.DontRequireReceiver);	
		}
	}

	public class MAT_ACTION_COMPLETE : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			// empty callback for MAT action complete
		}
	}
	
	/// <summary>
	/// Forwards a pro-jump event, named by valueStr, to the target's handler.
	/// </summary>
	public class PRO_JUMP_ACTION : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			// Without a parent status the player argument is null, so this action can also run
			// from rules that are not attached to a status.
			GameObject player = context.parentStatus != null? context.parentStatus.caster as GameObject : null;
			GameplayLogicHandler handler = (target as GameObject).GetComponent<GameplayLogicHandler>();
			
			// valueStr must be one of the four event names in PRO_JUMP_EVENT_BY_NAME, or the
			// indexer throws KeyNotFoundException.
			handler.HandleProJump(PRO_JUMP_EVENT_BY_NAME[rule.valueStr], player);
		}	
	}
	
	/// <summary>
	/// Activates the tutorial step whose description is looked up by the name in valueStr.
	/// </summary>
	public class ADD_TUTORIAL_STEP : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			Tutorial.TutorialManager.Instance.ActivateTutorialStep ( 
				Rules.RulesManager.Instance().GetByName<Rules.TutorialStepDesc>(rule.valueStr)
			);
			
		}
	}
	
	/// <summary>
	/// Turns tutorial mode on for the main player's handler, whatever the rule's target.
	/// </summary>
	public class ACTIVATE_GAMEPLAY_TUTORIAL_MODE : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			LevelManager.Instance.MainPlayer.GetComponent<GameplayLogicHandler>().SetTutorialMode(true);
			
		}
	}

	/// <summary>
	/// Turns tutorial mode off for the main player's handler.
	/// </summary>
	public class DEACTIVATE_GAMEPLAY_TUTORIAL_MODE : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			LevelManager.Instance.MainPlayer.GetComponent<GameplayLogicHandler>().SetTutorialMode(false);
		}
	}
	
	/// <summary>
	/// Restores the tutorial branch described by the step named in valueStr.
	/// </summary>
	public class RESTORE_TUTORIAL_BRANCH : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			
			Rules.TutorialStepDesc tutorialStepDesc = Rules.RulesManager.instance.GetByName<Rules.TutorialStepDesc>(rule.valueStr);
			Tutorial.TutorialManager.Instance.RestoreBranch(tutorialStepDesc);
		}
	}
	
	/// <summary>
	/// Turns off the UICamera on the "Camera" child of the "UI Root (3D)" object; with no such root
	/// the rule does nothing.
	/// </summary>
	public class DISABLE_UI_CAMERA : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			Transform CameraTransform = null;
			UICamera UICameraComponent = null;
			
			GameObject UIRootGameObj = GameObject.Find("UI Root (3D)");
			if (UIRootGameObj != null) {
				CameraTransform = UIRootGameObj.transform.FindChild("Camera");
				UICameraComponent = CameraTransform.gameObject.GetComponent<UICamera>();
			}
			
			if (UICameraComponent != null) {
				UICameraComponent.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Mirror of DISABLE_UI_CAMERA: finds the same camera by name and turns it back on.
	/// </summary>
	public class ENABLE_UI_CAMERA : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			Transform CameraTransform = null;
			UICamera UICameraComponent = null;
			
			GameObject UIRootGameObj = GameObject.Find("UI Root (3D)");
			if (UIRootGameObj != null) {
				CameraTransform = UIRootGameObj.transform.FindChild("Camera");
				UICameraComponent = CameraTransform.gameObject.GetComponent<UICamera>();
			}
			
			if (UICameraComponent != null) {
				UICameraComponent.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Saves persistent player data at once.
	/// </summary>
	public class FORCE_SAVE_PLAYER_DATA : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule) {
			GameManager.Instance.SavedData.SavePlayerData();
		}
	}

	/// <summary>
	/// ENACTER FOR RULE: - create online gift -
	/// 
	/// This syndicate is for storing up and managing the gift data that managed via BRADALIN rest calls. 
	/// This data is not given to the user through an BRADALIN web server, but instead is actually given to them via 
	/// the attributes in a rule event which is captured in a rest call response.
	/// 
	/// An example rule that you might use this syndicate in is:
	/// 
	// <Rule uri="rule:CreateOnlineGift1" name="CreateOnlineGift1" events="event:MainMenuTopBar/buttonOnlineGifts/pressed">
	//    <Attributes>
	//      <Attribute path="giftID" value="alicorn-boost" />
	//      <Attribute path="giftDescription" value="" />
	//      <Attribute path="claimRequired" value="true" />
	//      <Attribute path="claimText" value="UI_ONLINE_GIFT_DEFAULT_CLAIM_TEXT" />
	//      <Attribute path="createdOn" value="2013-04-12 15:00:00" />
	//      <Attribute path="expiryText" value="Expires %s day" />
	//      <Attribute path="expiryDate" value="2013-04-20 15:00:00" />
	//      <Attribute path="PopupContent" value="UI_ONLINE_GIFT_DEFAULT_TEXT" />
	//      <Attribute path="ButtonText" value="UI_BUTTON_OK" />
	//      <Attribute path="ImageType" value="boost" />
	//      <Attribute path="ImageValue" value="alicorn" />
	//      <Attribute path="BoostRedemption" value="is-alicorn,100" />
	//    </Attributes>
	//    <Actions>
	//      <Action name="CREATE_ONLINE_GIFT" />
	//    </Actions>
	//   </Rule>
  	// 
	/// 
	/// </summary>
    public class CREATE_ONLINE_GIFT : Rules.IAffectCallback
    {
        /// <summary>
        /// Copies all of the rule's key-value data into a new gift and queues it in session data;
        /// nothing is shown to the player here.
        /// </summary>
        public void Execute(object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
        {
			Dictionary<string, object> onlineGiftDataKV = new Dictionary<string, object>();
			// Dictionary.Add throws ArgumentException if the rule data repeats a key.
			foreach (Rules.KeyValue kv in rule.data) {
				onlineGiftDataKV.Add (kv.key, kv.value);
			}
			GameManager.Instance.SessionData.onlineGiftDataQueue.Enqueue(new OnlineGiftData(onlineGiftDataKV));
        }
    }
	
	/// <summary>
	/// When no social network is connected, asks the campaign screen to show the social login
	/// prompt popup.
	/// </summary>
	public class SHOW_LOGIN_POPUP : Rules.IAffectCallback {
		public void Execute (object source, object target, float value, Rules.RuleContext context, Rules.Rule rule)
		{
			// An already connected player sees nothing, and no callbacks are registered.
			if( !BRADALINOnlineManager.BRADALINInstance.SocialNetworkConnected() )
			{
				// The object must be named exactly "ScreenContext" and carry a
				// CampaignScreenContext; otherwise the rule does nothing.
				GameObject contextObject = GameObject.Find("ScreenContext");
				if(contextObject)
				{
					CampaignScreenContext screenContext = contextObject.GetComponent<CampaignScreenContext>();
					if(screenContext)
					{
						// The login handler is subscribed before the popup is requested; each call
						// that gets this far adds the handler again, so repeated calls subscribe
						// it more than once.
						OnlineManager.Instance.socialNetworkLogin += screenContext.SuccessfulSocialLoginCallback;
						
						PopupManager.PopupInfo popup = new PopupManager.PopupInfo(Rules.RulesManager.Instance().GetByName<Rules.Popup>("socialLoginPrompt"));
						// The dismiss callback is attached to this popup instance before the
						// request is made.
						popup.PopupClosed.Add(screenContext.SocialLoginPopupDismissedCallback);
						PopupManager.Instance.RequestPopup(popup);
					}
				}
			}
		}
	}
}
