using System.Collections.Generic;
using Rules;
using UnityEngine;

/// <summary>
/// Grades the race actions with the rules' tuning (GameTuningData): an action's timing, as a
/// percentage of its window (100 = perfect for a start, jump or start boost, 50 = the centre of a
/// turn), falls in one of its tuning ranges, which gives the speed penalty (percent), score (0 to
/// 100), popup, hint, animation and the state that follows. Gear assist (0 to 1) pulls the timing
/// that much toward perfect.
/// </summary>
public class GameplayTuningManager : Singleton<GameplayTuningManager>
{
	public enum ActionSegment
	{
		Enter,
		Exit,
	}

	public string m_speedDataFile = "Tuning/speed_table";

	public GameTuningData MainGameplayTuningData { get; private set; }

	public List<GearTier> GearTiers
	{
		get { return MainGameplayTuningData.gearTiers; }
	}

	public void Initialize()
	{
		MainGameplayTuningData = RulesManager.Instance().GetAllOfType<GameTuningData>()[0];
	}

	public void SetGameplayTuningVariablesForLevel(GameObject player)
	{
		player.GetComponent<SpeedModel>().SpeedDataFile = m_speedDataFile;
	}

	public float GetPrepForJumpRange()
	{
		return MainGameplayTuningData.jumpTuning.range;
	}

	public float GetPrepForStartBoostRange()
	{
		return MainGameplayTuningData.startBoostTuning.range;
	}

	public float GetTurnRange(ActionSegment segment)
	{
		return GetTurnTuning(segment).range;
	}

	/// <summary>
	/// The start is timed on the race clock: at once is 100, the tuning's range in seconds or
	/// later is 0.
	/// </summary>
	public void GetSuccessfulStartData(float raceClock, out float speedPenalty, out float score, out Popup popup, out Popup hint, out AnimType animType, out string postActionState)
	{
		StartTuning tuning = MainGameplayTuningData.startTuning;
		float percentage = (1f - Mathf.Clamp01(raceClock / tuning.range)) * 100f;
		GetRangeData(FindRange(tuning.startTunings, percentage), out speedPenalty, out score, out popup, out hint, out animType, out postActionState);
	}

	public void GetMissedStartData(out float speedPenalty, out Popup popup, out Popup hint)
	{
		GetMissedData(MainGameplayTuningData.startTuning.startTunings, out speedPenalty, out popup, out hint);
	}

	public void GetSuccessfulJumpData(float percentage, float jumpAssist, out float speedPenalty, out float score, out Popup popup, out Popup hint, out AnimType animType, out string postActionState)
	{
		percentage = Mathf.Lerp(percentage, 100f, jumpAssist);
		GetRangeData(FindRange(MainGameplayTuningData.jumpTuning.jumpTunings, percentage), out speedPenalty, out score, out popup, out hint, out animType, out postActionState);
	}

	public void GetMissedJumpData(out float speedPenalty, out Popup popup, out Popup hint)
	{
		GetMissedData(MainGameplayTuningData.jumpTuning.jumpTunings, out speedPenalty, out popup, out hint);
	}

	public void GetSuccessfulStartBoostData(float percentage, out float speedPenalty, out float score, out Popup popup, out Popup hint, out AnimType animType, out string postActionState)
	{
		GetRangeData(FindRange(MainGameplayTuningData.startBoostTuning.startTunings, percentage), out speedPenalty, out score, out popup, out hint, out animType, out postActionState);
	}

	public void GetMissedStartBoostData(out float speedPenalty, out Popup popup, out Popup hint)
	{
		GetMissedData(MainGameplayTuningData.startBoostTuning.startTunings, out speedPenalty, out popup, out hint);
	}

	public void GetSuccessfulTurnData(ActionSegment segment, float percentage, float turnAssist, out float speedPenalty, out float score, out Popup popup, out Popup hint, out AnimType animType, out string postActionState, out float minAnalogAngle, out float maxAnalogAngle)
	{
		percentage = Mathf.Lerp(percentage, 50f, turnAssist);
		TuningRange tuningRange = FindRange(GetTurnTuning(segment).turnTunings, percentage);
		GetRangeData(tuningRange, out speedPenalty, out score, out popup, out hint, out animType, out postActionState);
		minAnalogAngle = tuningRange.minAnalogAngleLeavingTurn;
		maxAnalogAngle = tuningRange.maxAnalogAngleLeavingTurn;
	}

	public void GetMissedTurnData(ActionSegment segment, out float speedPenalty, out Popup popup, out Popup hint)
	{
		GetMissedData(GetTurnTuning(segment).turnTunings, out speedPenalty, out popup, out hint);
	}

	/// <summary>
	/// A lunge has no tuning of its own: a missed one costs what a missed jump does.
	/// </summary>
	public void GetMissedLungeData(out float speedPenalty)
	{
		Popup popup;
		Popup hint;
		GetMissedJumpData(out speedPenalty, out popup, out hint);
	}

	/// <summary>
	/// Draws a turn's window on its spline (debug lines).
	/// </summary>
	public void GizmoHelperDrawTurnRanges(EventNode eventNode, Spline spline, float splinePercentage, ActionSegment segment)
	{
		float halfWindow = GetTurnRange(segment) * 0.5f / spline.PathLength;
		Debug.DrawLine(spline.GetPointAtPercentage(splinePercentage - halfWindow), spline.GetPointAtPercentage(splinePercentage + halfWindow), Color.yellow);
	}

	/// <summary>
	/// Draws a jump's prep window on its spline (debug lines).
	/// </summary>
	public void GizmoHelperDrawJumpRanges(EventNode eventNode, Spline spline, float splinePercentage)
	{
		Debug.DrawLine(spline.GetPointAtPercentage(splinePercentage - GetPrepForJumpRange() / spline.PathLength), spline.GetPointAtPercentage(splinePercentage), Color.green);
	}

	private TurnTuning GetTurnTuning(ActionSegment segment)
	{
		return segment == ActionSegment.Enter ? MainGameplayTuningData.turnEnterTuning : MainGameplayTuningData.turnExitTuning;
	}

	/// <summary>
	/// The range the percentage falls in; past them all, the first.
	/// </summary>
	private static TuningRange FindRange(List<TuningRange> tuningRanges, float percentage)
	{
		TuningRange found = tuningRanges.Find(r => percentage >= r.minPercent && percentage <= r.maxPercent);
		return found ?? tuningRanges[0];
	}

	/// <summary>
	/// A missed action is graded as timed at 0 percent (the tuning's 0 to 0 range).
	/// </summary>
	private static void GetMissedData(List<TuningRange> tuningRanges, out float speedPenalty, out Popup popup, out Popup hint)
	{
		float score;
		AnimType animType;
		string postActionState;
		GetRangeData(FindRange(tuningRanges, 0f), out speedPenalty, out score, out popup, out hint, out animType, out postActionState);
	}

	private static void GetRangeData(TuningRange tuningRange, out float speedPenalty, out float score, out Popup popup, out Popup hint, out AnimType animType, out string postActionState)
	{
		speedPenalty = tuningRange.speedPenalty;
		score = tuningRange.score;
		popup = string.IsNullOrEmpty(tuningRange.popup) ? null : RulesManager.Instance().GetByName<Popup>(tuningRange.popup, true);
		hint = string.IsNullOrEmpty(tuningRange.hint) ? null : RulesManager.Instance().GetByName<Popup>(tuningRange.hint, true);
		animType = tuningRange.animType;
		postActionState = tuningRange.postActionState;
	}
}
