/*
 * Runs the race HUD. Start finds its module components among its children, inactive ones included,
 * and reads the session's race setup to configure the target time and wax displays, then sets
 * IsReady. Each Update first counts down the timed labels and hides those that run out. Then, only
 * while a main player exists, it writes the race clock, the speed and the gap to the ghost.
 * Elements are found by name through UIElementTag, and SetLabelString arms the countdowns in
 * m_labelTimes that Update consumes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The race HUD ("HUD"): its elements are found by object name through UIElementTag. It shows the
/// race clock, the speed and the gap to the ghost, the target time, alerts, timed labels and the
/// results banner.
/// </summary>
public class PlayerHUD : MonoBehaviour
{
	/// <summary>
	/// Set to the HUD that last ran Awake, and cleared by OnDestroy only while it still points at
	/// that HUD.
	/// </summary>
	public static PlayerHUD instance;

	public string m_alertElement = "Label_alert";

	private HUDTimeModule m_timeModule;
	private HUDSpeedModule m_speedModule;
	private HUDIntroPopup m_introPopup;
	private ResultsBannerModule m_resultsBanner;
	/// <summary>
	/// Seconds left for each label id; Update subtracts the frame time and hides the label once the
	/// value reaches 0 or below.
	/// </summary>
	private Dictionary<string, float> m_labelTimes = new Dictionary<string, float>();

	public bool IsReady { get; private set; }

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// A HUD that woke later has already replaced instance, so destroying the older one must
		// not clear it.
		if (instance == this)
		{
			instance = null;
		}
	}

	void Start()
	{
		m_timeModule = FindModule<HUDTimeModule>();
		m_speedModule = FindModule<HUDSpeedModule>();
		m_introPopup = FindModule<HUDIntroPopup>();
		m_resultsBanner = FindModule<ResultsBannerModule>();

		SessionData.RaceSetupData raceSetupData = Singleton<GameManager>.Instance.SessionData.raceSetupData;
		// A goal value of 0 or less turns the target time display off; the text is formatted
		// anyway, e.g. 42.5 gives "42.50".
		bool hasTarget = raceSetupData.targetGoal.goalValue > 0f;
		string targetText = raceSetupData.targetGoal.goalValue.ToString("0.00");
		if (m_timeModule != null)
		{
			m_timeModule.EnableTargetTimeDisplay(hasTarget);
			m_timeModule.SetTargetTimeContext(raceSetupData.targetGoal.missionType, raceSetupData.targetGoal.opponent);
			m_timeModule.SetTargetTimeText(targetText);
			m_timeModule.SetWaxEnabled(raceSetupData.usingWax);
		}
		if (m_introPopup != null)
		{
			m_introPopup.SetTargetTimeContext(raceSetupData.targetGoal.missionType, raceSetupData.targetGoal.opponent);
			m_introPopup.SetTargetTimeText(targetText);
		}
		IsReady = true;
	}

	private T FindModule<T>() where T : ModuleContext
	{
		// Passing true includes inactive children, so a module hidden at start, such as the
		// results banner that ShowResultsBanner activates, is still found; with none, the result
		// is null.
		T[] modules = GetComponentsInChildren<T>(true);
		return modules.Length > 0 ? modules[0] : null;
	}

	void Update()
	{
		List<string> expired = new List<string>();
		// The loop writes to the dictionary, so it walks a copy of the keys, and expired ids are
		// removed only after it ends.
		foreach (string id in new List<string>(m_labelTimes.Keys))
		{
			m_labelTimes[id] -= Time.deltaTime;
			if (m_labelTimes[id] <= 0f)
				expired.Add(id);
		}
		foreach (string id in expired)
		{
			m_labelTimes.Remove(id);
			HideElement(id);
		}

		// Without a level manager or a main player, only the label timers advance.
		if (!Singleton<LevelManager>.Exists || Singleton<LevelManager>.Instance.MainPlayer == null)
			return;

		GameObject mainPlayer = Singleton<LevelManager>.Instance.MainPlayer;
		MovementController mainMovement = mainPlayer.GetComponent<MovementController>();
		if (m_timeModule != null)
		{
			float time = mainPlayer.GetComponent<GameplayStatTracker>().GetTimeScore();
			// Whole seconds and hundredths are written separately and truncated, not rounded:
			// 63.456 gives "63" and ".45".
			m_timeModule.SetTimeText(((int)time).ToString(), "." + ((int)((time % 1f) * 100f)).ToString("00"));
		}
		if (m_speedModule != null)
		{
			m_speedModule.SetSpeedText((CommonMovementController.GetForwardSpeed(mainMovement) * SpeedModel.MPS_TO_KPH).ToString("0"));
			List<GameObject> players = Singleton<LevelManager>.Instance.Players;
			// The second player counts as the ghost only while it is active in the hierarchy, and
			// the distance display is toggled only when that state changes.
			bool ghostRacing = players.Count > 1 && players[1].activeInHierarchy;
			if (ghostRacing != m_speedModule.IsGhostDisplayEnabled())
			{
				m_speedModule.EnableDistanceDisplay(ghostRacing);
			}
			if (ghostRacing)
			{
				// A positive gap means the main player is ahead (Good); the gap is shown unsigned,
				// so -12.4 becomes "12m" with the Bad context.
				float gap = mainMovement.TotalDistanceTravelled - players[1].GetComponent<MovementController>().TotalDistanceTravelled;
				m_speedModule.SetDistanceText(gap >= 0f ? HUDSpeedModule.DistanceContext.Good : HUDSpeedModule.DistanceContext.Bad, Mathf.Abs(gap).ToString("0") + "m");
			}
		}
	}

	public GameObject GetElement(string elementName)
	{
		List<UIElementTag> elements = UIElementTag.GetElements(elementName);
		if (elements == null || elements.Count == 0)
			return null;
		return elements[0].gameObject;
	}

	public void ShowElement(string elementName)
	{
		GameObject element = GetElement(elementName);
		if (element != null)
			element.SetActive(true);
	}

	public void HideElement(string elementName)
	{
		GameObject element = GetElement(elementName);
		if (element != null)
			element.SetActive(false);
	}

	public void ShowResultsBanner(ResultsBannerModule.BannerContext context)
	{
		m_resultsBanner.gameObject.SetActive(true);
		m_resultsBanner.SetBannerContext(context);
	}

	public void SetAlertMessage(string message)
	{
		// An alert stays up for one second and keeps the label's current colour.
		SetLabelString(m_alertElement, message, null, 1f);
	}

	/// <summary>
	/// Shows the label with the text, in the colour ("r,g,b[,a]") when one is given, for duration
	/// seconds (0 or less: until hidden).
	/// </summary>
	public void SetLabelString(string id, string text, string colour, float duration)
	{
		GameObject element = GetElement(id);
		if (element == null)
			return;

		UILabel label = element.GetComponent<UILabel>();
		label.text = text;
		if (!string.IsNullOrEmpty(colour))
		{
			// Parsing uses the invariant culture, so the decimal separator is always a dot;
			// "1,0.5,0" gives (1, 0.5, 0) with alpha 1, and any fifth part is ignored.
			string[] parts = colour.Split(',');
			label.color = new Color(System.Convert.ToSingle(parts[0], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parts[1], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parts[2], System.Globalization.CultureInfo.InvariantCulture), parts.Length > 3 ? System.Convert.ToSingle(parts[3], System.Globalization.CultureInfo.InvariantCulture) : 1f);
		}
		element.SetActive(true);
		// A positive duration restarts the countdown and replaces an earlier one; otherwise any
		// pending countdown is dropped, so the label stays until hidden.
		if (duration > 0f)
			m_labelTimes[id] = duration;
		else
			m_labelTimes.Remove(id);
	}
}
