/*
 * Scores one pro jump from events fed to HandleEvent in order: an entry action is graded on the
 * turn-entry window and logged at once, an action during the jump is graded on the turn-exit
 * window, and the exit logs the mean of both and resets. The node, both scores and two flags
 * persist between calls, letting each action count once per jump.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameplayLogic
{
	/// <summary>
	/// Grades a pro jump like a turn: the entry action on the way up (PJES), the landing action in
	/// the air, and logs their mean as the jump's score (PJAS) under the node's id.
	/// </summary>
	public class ProJumpLogic
	{
		public enum EventType
		{
			JumpEnterAction,
			JumpLiftOff,
			JumpDurationAction,
			JumpExit,
		}

		private GameObject m_owner;
		private EventNode m_node;
		private float m_entryScore;
		private float m_landingScore;
		private bool m_entered;
		private bool m_landingAction;

		public ProJumpLogic(GameObject owner)
		{
			m_owner = owner;
		}

		public void HandleEvent(EventType eventType, GameObject nodeObject)
		{
			GameplayLogicHandler handler = m_owner.GetComponent<GameplayLogicHandler>();
			RulesHandle rulesHandle = m_owner.GetComponent<RulesHandle>();
			if (nodeObject != null)
			{
				// A null nodeObject keeps the node from an earlier call, so m_node must already be
				// set before an entry action or exit arrives.
				m_node = nodeObject.GetComponent<EventNode>();
			}

			switch (eventType)
			{
				case EventType.JumpEnterAction:
					if (!m_entered)
					{
						m_entered = true;
						m_entryScore = Grade(handler, GameplayTuningManager.ActionSegment.Enter);
						Dictionary<string, object> metaData = new Dictionary<string, object>();
						metaData.Add(GameConst.LevelEventKeys.PRO_JUMP_ENTRY_SCORE, m_entryScore);
						// The "_entry" suffix keeps this log id apart from the id the exit logs
						// for the same node.
						handler.AddGameLevelEvent(m_node.m_ID.ToString() + "_entry", m_node.dist, metaData);
						rulesHandle.FireEvent("enter_pro_jump", m_owner, m_owner);
					}
					break;
				case EventType.JumpLiftOff:
					// Lifting off without the entry action scores the entry 0.
					m_entered = true;
					break;
				case EventType.JumpDurationAction:
					// Counts only the first in-air action, and only after an entry action or
					// lift-off.
					if (m_entered && !m_landingAction)
					{
						m_landingAction = true;
						m_landingScore = Grade(handler, GameplayTuningManager.ActionSegment.Exit);
					}
					break;
				case EventType.JumpExit:
					// With no action during the jump, the landing is charged the missed turn-exit
					// penalty and scores 0.
					if (!m_landingAction)
					{
						float speedPenalty;
						Rules.Popup popup;
						Rules.Popup hint;
						Singleton<GameplayTuningManager>.Instance.GetMissedTurnData(GameplayTuningManager.ActionSegment.Exit, out speedPenalty, out popup, out hint);
						handler.ApplySpeedPenalty(speedPenalty);
						handler.DisplayPopup(popup, hint);
						m_landingScore = 0f;
						rulesHandle.FireEvent("missed_pro_jump_landing", m_owner, m_owner);
					}
					Dictionary<string, object> scoreData = new Dictionary<string, object>();
					// Example: entry 80 and landing 0 log 40; an entry skipped by lift-off also
					// counts as 0 in the mean.
					scoreData.Add(GameConst.LevelEventKeys.PRO_JUMP_AVERAGE_SCORE, (m_entryScore + m_landingScore) * 0.5f);
					handler.AddGameLevelEvent(m_node.m_ID.ToString(), m_node.dist, scoreData);
					rulesHandle.FireEvent("pro_jump_land", m_owner, m_owner);
					rulesHandle.FireEvent("exit_pro_jump", m_owner, m_owner);
					m_entered = false;
					m_landingAction = false;
					m_entryScore = 0f;
					m_landingScore = 0f;
					break;
			}
		}

		/// <summary>
		/// Grades the action against the node's window, as a turn's entry or exit is graded.
		/// </summary>
		private float Grade(GameplayLogicHandler handler, GameplayTuningManager.ActionSegment segment)
		{
			float range = Singleton<GameplayTuningManager>.Instance.GetTurnRange(segment);
			float distance = m_owner.GetComponent<MovementController>().TotalDistanceTravelled;
			// Node at 500, range 20: the window is 490 to 510, so 495 gives 25, the node itself
			// 50, and anything before or past the window 0 or 100.
			float percentage = Mathf.Clamp01((distance - (m_node.dist - range * 0.5f)) / range) * 100f;

			float speedPenalty;
			float score;
			Rules.Popup popup;
			Rules.Popup hint;
			AnimType animType;
			string postActionState;
			float minAnalogAngle;
			float maxAnalogAngle;
			// Jump assist pulls the percentage toward 50; the analog angles, animation and
			// post-action state are not used here.
			Singleton<GameplayTuningManager>.Instance.GetSuccessfulTurnData(segment, percentage, m_owner.GetComponent<GearTracker>().m_jumpAssist, out speedPenalty, out score, out popup, out hint, out animType, out postActionState, out minAnalogAngle, out maxAnalogAngle);
			handler.ApplySpeedPenalty(speedPenalty);
			handler.DisplayPopup(popup, hint);
			return score;
		}
	}
}
