/*
 * Drives the pre-race screen for a timed global challenge. Start places and animates the player
 * model, stores a new global-challenge RaceSetupData in the session, wires the wax, Ullr and
 * leaderboard widgets, and asks the online manager for the player's own result. Update counts down
 * to the challenge end time. It switches the screen into final-hour mode once an hour or less
 * remains and marks the challenge expired at zero. EnterRace checks login and expiry, picks the
 * track and ghost, spends boosts and costs, updates participation stats and loads the race scene.
 * GlobalChallengeRaceResultData turns the first row of a results response into read-only fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using GameConst.Enums;
using HutongGames.PlayMaker;
using SwrveUnity;
using SunTemple;
using Utilities;
using TalviNia;
using GameConst;
using Networking;

/// <summary>
/// GlobalPreRaceScreen
/// 
/// Controls the events of the pre-race screen
/// </summary>
public class GlobalPreRaceScreen : ScreenContext
{
	public LocaliseLabel m_title;
	public UIToggleButton m_waxButton;
	public LeaderboardManager m_leaderboardManager = null;
	public Texture m_ticketIconSprite;
	public Texture m_currencyIconSprite;
	public Texture m_premiumCurrencyIconSprite;
	public Texture m_avatarPicture;
	public ModuleContext m_leaderboardModule = null;
	public ModuleContext m_raceInfoModule = null;
	public ModuleContext m_prizeModule = null;
	public ModuleContext m_titleModule;
	public Transform m_playerPosition;
	public GameObject m_freerideLogo;
	public GameObject m_UllrButtonGO;
	public LastCallBoostsModule m_lastCallBoostsModule;
	public CooldownWidget m_leaderboardRefreshButton;
	/// <summary>
	/// Filled from localisation in Start; Update prefixes the countdown with it.
	/// </summary>
	private string TIMER_PREFIX_TEXT = string.Empty;
	private string CHALLENGE_EXPIRED_TEXT = string.Empty;
	public ModuleContext m_finalHourModule;

	private SessionData m_sessionData = null;
	private SessionData.RaceSetupData m_raceSetupData;
	private GlobalChallengeData m_globalChallengeData;
	private GlobalChallengeRaceResultData m_globalChallengeRaceResultData;
	/// <summary>
	/// Nullable: when no end time is known, Update skips the countdown and label logic entirely.
	/// </summary>
	private DateTime? m_globalChallengeEndTime;
	private TimeSpan? m_timeRemaining;
	private UILabel m_timeRemainingLabel;
	/// <summary>
	/// Once set it is never cleared. Update then shows the expired text instead of recomputing, and
	/// EnterRace refuses to start a race.
	/// </summary>
	private bool m_ChallengeHasExpired = false;
	/// <summary>
	/// Set either in Start or the first time Update crosses the one-hour mark, and never reset to
	/// false. It decides which label gets the timer, how the leaderboard refreshes and where the
	/// ghost comes from.
	/// </summary>
	private bool m_isFinalHour = false;
	/// <summary>
	/// Built in Start. TryDisplayBoostPopup checks it with CostCheck and EnterRace spends it with
	/// ApplyCosts.
	/// </summary>
	private Rules.KeyValueData m_raceCosts;
	/// <summary>
	/// Static so the static RetrieveActiveGlobalChallengeCallback can read the id captured in
	/// EnterRace before lastRacedGlobalChallengeID is overwritten.
	/// </summary>
	private static int s_previousRacedGlobalChallengeID;

	/// <summary>
	/// Filled by LeaderBoardItemSetup once per row and emptied on every leaderboard refresh
	/// request.
	/// </summary>
	private List<ModuleContext> m_leaderboardItemContexts = new List<ModuleContext>();

	private UILabel m_finalHourTimeRemainingLabel;

	public override void Start()
	{
		base.Start();
		TIMER_PREFIX_TEXT = LocManager.Instance.GetLocString("ends_in_id");
		CHALLENGE_EXPIRED_TEXT = LocManager.Instance.GetLocString("challenge_has_ended_id");

		GameObject playerGO = GameManager.Instance.SessionData.InventoryPlayerObject;
		playerGO.SetActive(true);
		playerGO.transform.position = m_playerPosition.position;
		playerGO.transform.rotation = m_playerPosition.rotation;
		GameLogicFunctions.EquipPlayerObjectFromWargearManager(playerGO);
		PlayerPrefs.SetInt("dontUseDisplayGear", 1);

		// Only GlobalPreRacePage is forced true; the other page flags are forced false so the
		// animator shows this screen's pose.
		AnimationController anim = playerGO.GetComponent<AnimationController>();
		anim.ForceInput<bool>("InventoryPage", false);
		anim.ForceInput<bool>("LandingPage", false);
		anim.ForceInput<bool>("PreRacePage", false);
		anim.ForceInput<bool>("GlobalRaceResultsPage", false);
		anim.ForceInput<bool>("GlobalPreRacePage", true);

		m_sessionData = GameManager.Instance.SessionData;
		m_timeRemainingLabel = m_titleModule.GetElement("EXPIRE_TIME").GetComponent<UILabel>();
		m_finalHourTimeRemainingLabel = m_finalHourModule.GetElement<UILabel>("EXPIRE_TIME");

		// The same object is stored in the session, so flags later written through
		// m_sessionData.raceSetupData (usingUllr, usingWax) land on this instance.
		m_raceSetupData = new SessionData.RaceSetupData();
		m_raceSetupData.type = SessionData.RaceSetupData.RaceType.GlobalChallenge;
		GameManager.Instance.SessionData.raceSetupData = m_raceSetupData;

		// Callbacks are subscribed only when the leaderboard is active; EnterRace also skips ghost
		// selection when it is inactive.
		if (m_leaderboardManager.gameObject.activeInHierarchy) {
			m_leaderboardManager.SetGlobalChallengeStatus(true);
			m_leaderboardManager.OnLeaderboardPopulated += OnLeaderboardPopulated;
			m_leaderboardManager.LeaderboardItemSetup += LeaderBoardItemSetup;
		} else {
			Debug.LogError("World Challenge PreRace Screen Leaderboard Not Enabled!");
		}

		BoostButtonModule waxButton = ModuleContext.GetModule<BoostButtonModule>("BoostButton");
		waxButton.RefreshButton();
		// The wax toggle is usable only with at least one "w" boost. With zero, its text is
		// swapped to the buy prompt.
		bool enebaleWaxToggle = m_gameManager.SavedData.PersistentPlayerData.boosts["w"].Num > 0;
		GetElement("WaxToggleButton").SetActive(true);
		m_waxButton.SetEnabled(enebaleWaxToggle);
		m_waxButton.OnEnable += SetWaxOnCallback;
		m_waxButton.OnDisable += SetWaxOffCallback;
		if (enebaleWaxToggle == false) {
			m_waxButton.GetComponent<ModuleContext>().GetElement("TEXT").GetComponent<LocaliseLabel>().DoLocaliseLabel("buy_wax_id");
		}

		if(m_UllrButtonGO != null){
			UILabel buttonLabel       = m_UllrButtonGO.GetComponent<ModuleContext>().GetElement<UILabel>("number");
			buttonLabel.text          = m_gameManager.SavedData.PersistentPlayerData.boosts["u"].Num.ToString();
			m_UllrButtonGO.SetActive(true);
		}else{
			// No Ullr Button? Just continue.
		}

		m_globalChallengeData = m_sessionData.globalChallengeData;
		m_globalChallengeEndTime = m_sessionData.globalChallengeEndTime;
		// Subtracting from a null DateTime? yields a null TimeSpan?, hence the HasValue guard.
		// Example: end 45 minutes away gives 2700 s ≤ 3600 s, so final hour.
		m_timeRemaining = m_globalChallengeEndTime - DateTime.UtcNow;
		//check if we are in the last hour or enabled through the debug menu
		m_isFinalHour = (m_timeRemaining.HasValue && m_timeRemaining.Value.TotalSeconds <= new TimeSpan(0, 1, 0, 0).TotalSeconds) || 
						m_gameManager.Debug.debuGlobalRaceIsFinalHour;

		// If the personal result has not arrived yet, SetupFinalHour shows GHOST_OFF;
		// DisplayChallengeDetails switches it to GHOST_ON later if the result carries a ghost.
		if (m_isFinalHour) {
			SetupFinalHour();
		}

		// Asynchronous request for the player's own result; RetrieveResultDataCallback stores it
		// and redraws the self row.
		if (m_globalChallengeData != null) {
			BRADALINOnlineManager.BRADALINInstance.GetRaceResultsByPlayerID(m_globalChallengeData.challengeID, true, 
				RetrieveResultDataCallback);
		}

		// If the result has not arrived yet, the self row shows placeholders; the callback redraws
		// it afterwards.
		PopulateUIWithGameData();

		// Holds one entry (item name, quantity as text) when challenge data exists, otherwise
		// none.
		m_raceCosts = new Rules.KeyValueData("cost", "type");
		if (m_globalChallengeData != null) {
			Rules.KeyValue cost = new Rules.KeyValue();
			cost.key = m_globalChallengeData.costItemName;
			cost.value = m_globalChallengeData.costQuantity.ToString();
			m_raceCosts.Add(cost);
		}

		if (m_leaderboardRefreshButton != null) {
			m_leaderboardRefreshButton.OnAttemptInvoke += UpdateLeaderboardRequested;
		}
	}
	
	/// <summary>
	/// Clears the collected row contexts because LeaderBoardItemSetup re-adds one per row. In final
	/// hour, if the saved leaderboard snapshot belongs to this challenge and is non-empty, rows are
	/// rebuilt from it without a server refresh; otherwise Refresh is called. Short-circuiting
	/// means challenge data is dereferenced only in final hour.
	/// </summary>
	void UpdateLeaderboardRequested()
	{
		m_leaderboardItemContexts.Clear();

		GlobalChallengeLeaderboardPersistentData data = m_gameManager.SavedData.globalLeaderboardData;
		if (m_isFinalHour && data.challengeID == m_globalChallengeData.challengeID && data.leaderboardData.Count > 0) {
			List<LeaderboardManager.LeaderboardItem> list = new List<LeaderboardManager.LeaderboardItem>();
			for (int i = 0, count = data.leaderboardData.Count; i < count; ++i) {
				list.Add(new LeaderboardManager.LeaderboardItem(data.leaderboardData[i]));
			}
			m_leaderboardManager.PopulateLeaderboard(list);
		}
		else {
			m_leaderboardManager.Refresh();
		}
	}

	public override void Update()
	{
		base.Update();
		if (m_globalChallengeEndTime != null) {
			if (m_ChallengeHasExpired == false) {
				// Recomputed each frame from UtcNow, so the display follows the wall clock rather
				// than accumulated frame time.
				m_timeRemaining = m_globalChallengeEndTime - DateTime.UtcNow;

				int hour = 0;
				int min = 0;
				int sec = 0;
				int msec = 0;
				// Splits total seconds into parts; milliseconds are not displayed. Example: 3725 s
				// gives 01:02:05.
				TimeHelper.GetTimeFormat(m_timeRemaining.Value.TotalSeconds, out hour, out min, out sec, out msec);

				string timeStr = string.Empty;
				timeStr += StringHelper.PadIntegerInString(hour.ToString(), 2) + ":";
				timeStr += StringHelper.PadIntegerInString(min.ToString(), 2) + ":";
				timeStr += StringHelper.PadIntegerInString(sec.ToString(), 2);

				if(m_isFinalHour == false){
					// Runs at most once per screen, because m_isFinalHour is set true right after.
					if (m_timeRemaining.Value.TotalSeconds <= new TimeSpan(0, 1, 0, 0).TotalSeconds || m_gameManager.Debug.debuGlobalRaceIsFinalHour) {
						SetupFinalHour();
						m_isFinalHour = true;
					}
				}

				// Written after the possible switch, so the final-hour label gets the text in the
				// same frame.
				SetTimeRemainingLabel(TIMER_PREFIX_TEXT + ": " + timeStr);

				// The frame that reaches zero still shows the timer; the next frame shows the
				// expired text.
				if (m_timeRemaining.Value.TotalSeconds <= 0) {
					m_ChallengeHasExpired = true;
				}
			} else {
				SetTimeRemainingLabel(CHALLENGE_EXPIRED_TEXT);
			}
		}

		//disable freeride logo
		m_freerideLogo.SetActive(!m_leaderboardManager.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Routes text to the final-hour module's label once in final hour, otherwise to the title
	/// label. A missing label is simply skipped.
	/// </summary>
	private void SetTimeRemainingLabel(string text)
	{
		if (m_isFinalHour) {
			if (m_finalHourTimeRemainingLabel != null)
				m_finalHourTimeRemainingLabel.text = text;
		}
		else {
			if (m_timeRemainingLabel != null)
				m_timeRemainingLabel.text = text;

		}
	}

	/// <summary>
	/// Blanks the normal timer label and hides the refresh button, so the leaderboard can no longer
	/// be refreshed by hand in final hour. It also shows the lock and the self row's ghost icon,
	/// lit only when the stored result has a non-empty ghost string.
	/// </summary>
	private void SetupFinalHour()
	{
		m_finalHourModule.gameObject.SetActive(true);
		m_timeRemainingLabel.text = string.Empty;

		m_leaderboardRefreshButton.gameObject.SetActive(false);

		m_finalHourModule.SetElementActive("LEADERBOARD_LOCK", true);
		ModuleContext selfLeaderboard = m_leaderboardModule.GetModuleContext("LEADERBOARD_SELF");

		selfLeaderboard.GetElement("GHOST").SetActive(true);

		if (m_globalChallengeRaceResultData != null && !string.IsNullOrEmpty(m_globalChallengeRaceResultData.ghost)) {
			selfLeaderboard.GetSpriteController("GHOST").SetSprite("GHOST_ON");
		} else {
			selfLeaderboard.GetSpriteController("GHOST").SetSprite("GHOST_OFF");
		}
	}

	private void OnLeaderboardPopulated()
	{
		
	}

	/// <summary>
	/// On an error code or null response it logs and returns, leaving any earlier result untouched.
	/// The response must be an array of dictionaries; another type or an empty array leaves the
	/// field as it was. The self row is redrawn whenever a result exists, even an earlier one.
	/// </summary>
	private void RetrieveResultDataCallback(object r, int error)
	{
		if((error != 0) || (r == null)) {
			Debug.LogError("There was an error in the response : RetrieveResultDataCallback");
			return;
		}

		Dictionary<string, object>[] results = r as Dictionary<string, object>[];
		if (results != null && results.Length > 0) {
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>(results);
			m_globalChallengeRaceResultData = new GlobalChallengeRaceResultData(list);
		}

		if (m_globalChallengeRaceResultData != null) {
			DisplayChallengeDetails();
		}
	}

	/// <summary>
	/// Displays the information about this global data that is in the session data
	/// </summary>
	private void PopulateUIWithGameData()
	{
		if (m_globalChallengeData != null) {
			ModuleContext playerBarModule = ModuleContext.GetModule("PlayerBar", true);
			playerBarModule.GetComponent<PlayerBarModule>().AutoPopulate();

			// Populates the player bar, name, gear level and leaderboard, then either shows the
			// cost or clears it.
			m_titleModule.GetElement("CHALLENGE_NAME").GetComponent<UILabel>().text = m_globalChallengeData.challengeName.ToString();

			string gearLevel = m_globalChallengeData.gearLevel.ToString();
			// The gear level replaces the ${tracknum} placeholder in the localised string.
			string msg = LocManager.Instance.GetSubstitutedLocString("track_num_gear_id", new string[]{"${tracknum}"}, new string[]{gearLevel});
			m_raceInfoModule.GetElement("GEAR_LEVEL").GetComponent<UILabel>().text = msg;

			UpdateLeaderboardRequested();

			// A cost of zero or less clears the cost widgets instead of showing "0".
			if (m_globalChallengeData.costQuantity > 0) {
				SetCostUI(GetCurrencySpriteIcon(m_globalChallengeData.costItemName), Convert.ToSingle(m_globalChallengeData.costQuantity));
			}
			else {
				ClearCostUI();
			}

			DisplayChallengeDetails();
		}
		else {
			Debug.Log("No Global Challenge Data Found");
		}

	}

	/// <summary>
	/// Cycles the Ullr choice: if already chosen, it is unchosen; if not chosen and the player owns
	/// at least one, it is chosen; otherwise an instant-buy popup opens. Nothing is spent here;
	/// EnterRace takes the Ullr.
	/// </summary>
	private void ActivateUllr() {
		RefreshUllrCount();
		if (m_sessionData.raceSetupData.usingUllr) {
			m_sessionData.raceSetupData.usingUllr = false;
			m_UllrButtonGO.GetComponent<ModuleContext>().SetElementActive("checkmark", false);
		} else if (GameManager.Instance.SavedData.PersistentPlayerData.boosts["u"].Num > 0) {
			m_sessionData.raceSetupData.usingUllr = true;
			FireScreenEvent("uller_activated");
			m_UllrButtonGO.GetComponent<ModuleContext>().SetElementActive("checkmark", true);
		} else {
			InstantBuyHelper.CreateInstantBuyPopup("outOfUllr", "ullr_3_summons");
		}
	}

	public void RefreshUllrCount() {
		if(m_UllrButtonGO != null){
			UILabel buttonLabel = m_UllrButtonGO.GetComponent<ModuleContext>().GetElement<UILabel>("number");
			buttonLabel.text 	= m_gameManager.SavedData.PersistentPlayerData.boosts["u"].Num.ToString();
		}else{
			// No Ullr Button? Just continue.
		}
	}

	/// <summary>
	/// Goal types whose name contains "Time" use 3 decimal places; all others use 2 decimal places
	/// plus a percent sign.
	/// </summary>
	private void SetGoalUI(string goalType, float goalValue)
	{
		string goalDisplayValue = string.Empty;
		if (goalType.Contains("Time")) {
			goalDisplayValue = MathHelper.FormatToDecimalPlace(goalValue, 3);
		}
		else {
			goalDisplayValue = MathHelper.FormatToDecimalPlace(goalValue, 2) + "%";
		}

		SetText("label_goal_value", goalDisplayValue);
	}

	private void SetCostUI(string costIcon, float costValue)
	{
		SetImage("img_track_cost_icon", costIcon);
		SetTextLocID("label_track_cost_title", "cost_id", TextCaseFormat.Upper);
		SetText("label_track_cost", costValue.ToString());
	}

	private void ClearCostUI()
	{
		SetImage("img_track_cost_icon", string.Empty);
		SetText("label_track_cost_title", string.Empty);
		SetText("label_track_cost", string.Empty);
	}

	/// <summary>
	/// Maps a cost item name to an icon texture name. Unknown names return an empty string, which
	/// leaves the cost icon blank.
	/// </summary>
	private string GetCurrencySpriteIcon(string type)
	{
		string result = string.Empty;
		switch(type) {
			case "tickets":
				result = m_ticketIconSprite.name;
				break;
			case "creds":
				result = m_currencyIconSprite.name;
				break;
			case "gold":
				result = m_premiumCurrencyIconSprite.name;
				break;
			default:
				break;
		}

		return result;
	}

	/// <summary>
	/// Resets the race type so the session no longer carries the global-challenge type, then loads
	/// the campaign screen. EnterRace uses it as the expired popup's close handler.
	/// </summary>
	public void ReturnToPreviousScreen()
	{
		GameManager.Instance.SessionData.raceSetupData.type = SessionData.RaceSetupData.RaceType.NoneSelected;
		GameManager.Instance.TransitionScene("campaign_screen");
	}

	/// <summary>
	/// Checks run in order: social login, then costs, then the one-time boost popup. The
	/// displayBoostPopup flag is cleared before display so the popup appears only once; if the
	/// module declines to display, the race starts immediately.
	/// </summary>
	public void TryDisplayBoostPopup()
	{
		if (!BRADALINOnlineManager.BRADALINInstance.SocialNetworkConnected()) {
			DisplayLoginNotificationPopup();
			return;
		}

		List<GameLogicFunctions.CostFailType> failTypes = null;
		bool ret = GameLogicFunctions.CostCheck(m_raceCosts, out failTypes);
		if (ret) {
			if(m_sessionData.preRaceScreenSetupData.displayBoostPopup){
				m_sessionData.preRaceScreenSetupData.displayBoostPopup = false;
				if(!m_lastCallBoostsModule.TryDisplay()){
					EnterRace();
				}
			}else{
				EnterRace();
			}
		}
		else {
			GameLogicFunctions.ApplyCostFailPopups(failTypes);
		}
	}

	public void DisplayLoginNotificationPopup()
	{
		// Subscribed before the popup is shown. Both the success callback and the dismiss callback
		// unsubscribe it, so it fires at most once.
		Singleton<OnlineManager>.Instance.socialNetworkLogin += SuccessfulSocialLoginCallback;

		TalviNia.PopupManager.PopupInfo popUpInfo = new TalviNia.PopupManager.PopupInfo(Rules.RulesManager.Instance().GetByName<Rules.Popup>("socialLoginPrompt"));
		popUpInfo.PopupClosed.Add(SocialLoginPopupDismissedCallback);
		TalviNia.PopupManager.Instance.RequestPopup(popUpInfo);
	}

	/// <summary>
	/// Calls EnterRace on dismissal; EnterRace returns silently if the player is still not
	/// connected.
	/// </summary>
	public void SocialLoginPopupDismissedCallback()
	{
		Singleton<OnlineManager>.Instance.socialNetworkLogin -= SuccessfulSocialLoginCallback;
		EnterRace();
	}

	/// <summary>
	/// On success it only requests fresh challenge data and does not start the race itself.
	/// </summary>
	public void SuccessfulSocialLoginCallback(string identifier, bool success)
	{
		Singleton<OnlineManager>.Instance.socialNetworkLogin -= SuccessfulSocialLoginCallback;
		if (success) {
			//retrieve the challenge information
			Singleton<GameManager>.Instance.SessionData.RequestActiveGlobalChallengeData();
		}
	}

	/// <summary>
	/// Leaves early, with no state changed, when offline, expired, or lacking both challenge data
	/// and the debug flag. Otherwise it writes the race setup, spends boosts and costs, updates
	/// stats and loads the race scene.
	/// </summary>
	public void EnterRace()
	{
		if (!BRADALINOnlineManager.BRADALINInstance.SocialNetworkConnected()) {
			return;
		}

		// The popup's close handler returns the player to the campaign screen.
		if (m_ChallengeHasExpired) {
			Rules.Popup expiredChallengePopup = Rules.RulesManager.Instance().GetByName<Rules.Popup>("challengeHasExpired");
			TalviNia.PopupManager.PopupInfo info = new TalviNia.PopupManager.PopupInfo(expiredChallengePopup);
			info.PopupClosed.Add(ReturnToPreviousScreen);
			TalviNia.PopupManager.Instance.RequestPopup(info);
			return;
		}

		// If the global challenge is not null we should have a trackname. Otherwise we have
		// some invalid state. Just handle the debug case.
		if (m_globalChallengeData != null) {
			// An empty track name leaves sceneDefinitionName at its previous value.
			if (!string.IsNullOrEmpty(m_globalChallengeData.trackName)) {
				m_sessionData.sceneDefinitionName = m_globalChallengeData.trackName;
			}
		} else if (m_gameManager.m_debug.debugTestGlobalRace) {
			// Use current campaign final node first mission for testing reasons.
			m_sessionData.currentNode = m_sessionData.currentCampaign.nodeList[2];
			m_sessionData.sceneDefinitionName = m_sessionData.currentNode.missionList[0].content;
			Debug.Log("Setting Global Race Debug Track to: " + m_sessionData.currentNode.name);
		} else {
			return;
		}

		GameObject screenAudioGO = SingletonMonoBehaviour<AudioController>.Instance.gameObject;
		SingletonMonoBehaviour<AudioController>.Instance.gameObject.GetComponent<RulesHandle>().FireEvent("stop_screen_music", screenAudioGO, screenAudioGO);

		m_gameManager.SessionData.ClearCharacterData();
		m_gameManager.SessionData.SetCharacterData("main_player", "userCharacter");

		// Ghost defaults off. In final hour it comes from the player's own result; otherwise from
		// the top leaderboard item at index 0. The target goal takes that time or score.
		m_raceSetupData.enableGhost = false;
		if (m_leaderboardManager.gameObject.activeInHierarchy) {
			if (m_isFinalHour) {
				//check if we have a personal ghost data in our global race data
				if (m_globalChallengeRaceResultData != null && !string.IsNullOrEmpty(m_globalChallengeRaceResultData.ghost)) {
					m_raceSetupData.enableGhost = true;
					m_gameManager.SessionData.SetCharacterData("ghost", "ghostCharacter");
					m_raceSetupData.targetGoal.goalValue = m_globalChallengeRaceResultData.time;
					m_raceSetupData.ghostScore = m_raceSetupData.targetGoal.goalValue;
					m_raceSetupData.rawGhostData = m_globalChallengeRaceResultData.ghost;
				}
			}
			else {
				LeaderboardManager.LeaderboardItem item = m_leaderboardManager.GetLeaderboardItem(0);
				if (item != null) {
					m_raceSetupData.enableGhost = true;
					m_gameManager.SessionData.SetCharacterData("ghost", "ghostCharacter");
					m_raceSetupData.targetGoal.goalValue = item.score;
					m_raceSetupData.ghostScore = m_raceSetupData.targetGoal.goalValue;
					m_raceSetupData.rawGhostData = item.rawGhostData;
				}
			}
		}

		m_raceSetupData.targetGoal.missionType = GameConst.Enums.MissionTypes.Other;

		m_gameManager.SessionData.raceSetupData.usingWax = m_waxButton.IsEnabled();

		// Only one boost is consumed per race. If both Ullr and wax are set, only the Ullr is
		// taken.
		if (m_gameManager.SessionData.raceSetupData.usingUllr) {
			m_gameManager.SavedData.PersistentPlayerData.ModifyUllrs(-1);
		} else if (m_gameManager.SessionData.raceSetupData.usingWax) {
			m_gameManager.SavedData.PersistentPlayerData.boosts["w"].Num--;
		}
		// Applied on every path that reaches this point, including entry through
		// ATTEMPT_ENTER_RACE or login popup dismissal.
		GameLogicFunctions.ApplyCosts(m_raceCosts);

		// Send this messge off in case the challenge was terminated while someone was
		// in the pre-race.
		s_previousRacedGlobalChallengeID = m_gameManager.SavedData.PersistentPlayerData.lastRacedGlobalChallengeID;
		BRADALINOnlineManager.BRADALINInstance.RequestPreviousGlobalChallengeData(RetrieveActiveGlobalChallengeCallback);

		m_gameManager.SavedData.PersistentPlayerData.globalChallengeData.currentChallengeAttempts++;
		m_gameManager.SavedData.PersistentPlayerData.globalChallengeData.lastPlayTime = DateTime.UtcNow;
		GlobalChallengeData globalData = Singleton<GameManager>.Instance.SessionData.globalChallengeData;
		PlayerData pd = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
		pd.lastRacedGlobalChallengeID = globalData.challengeID;

		SendSwrveRaceStartEvent();

		FireScreenEvent("enter_race");
		// The manual enter trigger is set up before the scene transition starts.
		Singleton<GameManager>.Instance.TransitionWipe.GetComponent<TransitionMonitor>().UseManualStartEnterTrigger();
		m_gameManager.SessionData.raceSessionData = new SessionData.RaceSessionData();
		Singleton<GameManager>.Instance.TransitionScene("prototype_level");
	}

	/// <summary>
	/// Response is the previous challenge's data and must contain a "ChallengeID" key. Stats change
	/// only when the last raced id differs from the current challenge, so repeat races in one
	/// challenge count once. Example: last raced 41, current 42, previous reported 41 gives streak
	/// +1; previous 40 resets the streak to 0. The participation count rises by one either way.
	/// </summary>
	private static void RetrieveActiveGlobalChallengeCallback(object r, int error)
	{
		if((error != 0) || (r == null)) {
			Debug.LogError("There was an error in the response : RetrieveChallengesCallback");
			return;
		}

		Dictionary<string, object> results = r as Dictionary<string, object>;
		if (results != null) {
			Dictionary<string, object> data = new Dictionary<string, object>(results);

			GlobalChallengeData challengeData = Singleton<GameManager>.Instance.SessionData.globalChallengeData;
			PlayerData pd = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
			if (s_previousRacedGlobalChallengeID != challengeData.challengeID) {
				if (Convert.ToInt32(data["ChallengeID"]) == s_previousRacedGlobalChallengeID) {
					pd.globalChallengeData.participationStreak++;
				} else {
					pd.globalChallengeData.participationStreak = 0;
				}
				pd.globalChallengeData.participationCount++;
				pd.lastRacedGlobalChallengeID = challengeData.challengeID;
			}
		}
	}

	/// <summary>
	/// Fills the player's own leaderboard row. The ghost icon starts OFF and is lit only in final
	/// hour when a ghost string exists.
	/// </summary>
	private void DisplayChallengeDetails()
	{
		GameObject leaderboardItemGO = m_leaderboardModule.GetElement("LEADERBOARD_SELF");
		if (leaderboardItemGO != null)
		{
			ModuleContext mc = leaderboardItemGO.GetComponent<ModuleContext>();
			if (mc == null) {
				Debug.LogError("There was no ModuleContext Component on " + leaderboardItemGO.gameObject.name);
				return;
			}

			mc.GetElement("MEDAL").GetComponent<SpriteController>().SetSprite("GLOBAL");
			mc.GetElement("PRIZE").SetActive(false);
			mc.GetElement("GHOST").SetActive(true);
			mc.GetSpriteController("GHOST").SetSprite("GHOST_OFF");

			UITexture avatar = mc.GetElement("AVATAR").GetComponent<UITexture>();
			OnlineUser onlineUser = BRADALINOnlineManager.BRADALINInstance.User;
			onlineUser.GetPicture(avatar);

			UILabel nameLabel = mc.GetElement("NAME").GetComponent<UILabel>();
			nameLabel.text = Singleton<OnlineManager>.Instance.State == SocialWrapper.OnlineState.ONLINE ? Singleton<OnlineManager>.Instance.User.username :
				LocManager.Instance.GetLocString("guest_id").ToUpper();
			UILabel scoreLabel = mc.GetElement("SCORE").GetComponent<UILabel>();
			UILabel rankLabel = mc.GetElement("RANK").GetComponent<UILabel>();

			// Also stores the result time as the session's personal best. The rank is hidden as
			// "---" in final hour.
			if (m_globalChallengeRaceResultData != null) {
				m_gameManager.SessionData.challengeRacePersonalBestScore = m_globalChallengeRaceResultData.time;

				string stringRes = string.Empty;
				int hraw, mraw, sraw;
				int msecsraw = 0; 
				// This overload also builds the formatted string, using a 12-character
				// StringBuilder.
				TimeHelper.GetTimeFormat(m_globalChallengeRaceResultData.time, out hraw, out mraw, out sraw, out msecsraw, out stringRes, new StringBuilder(12));
				scoreLabel.text = stringRes;
				rankLabel.text = m_isFinalHour ? "---" : m_globalChallengeRaceResultData.position.ToString();

				//hanlde the ghost race text
				if (m_isFinalHour && !string.IsNullOrEmpty(m_globalChallengeRaceResultData.ghost)) {
					mc.GetSpriteController("GHOST").SetSprite("GHOST_ON");
				}
			}
			else {
				// With no result, infinity is stored as the personal best and the labels show
				// placeholders.
				m_gameManager.SessionData.challengeRacePersonalBestScore = Mathf.Infinity;
				rankLabel.text = "---";
				scoreLabel.text = "--:--:---";
			}
		}
	}

	private static void SendSwrveRaceStartEvent()
	{
	}

	/// <summary>
	/// Turning wax on with none owned forces the toggle back off. The boost module opens only if
	/// the BoostScreen unlock is reached.
	/// </summary>
	private void SetWaxOnCallback(UIToggleButton button)
	{
		if (m_gameManager.SavedData.PersistentPlayerData.boosts["w"].Num <= 0) {
			m_waxButton.SetEnabled(false);
			// Boost screen enabled?
			if (Tutorial.TutorialManager.Instance.IsUnlocked(Tutorial.UnlockType.BoostScreen.ToString())) {
				m_lastCallBoostsModule.Display();
			}
		}
		else {
			FireScreenEvent("wax_on");
		}
	}

	private void SetWaxOffCallback(UIToggleButton button)
	{
		FireScreenEvent("wax_off");
	}

	/// <summary>
	/// Unknown messages are logged as errors but otherwise ignored.
	/// </summary>
	public override void ScreenMessageReciever(string message)
	{
		base.ScreenMessageReciever(message);
		switch (message) {
			case "TOGGLE_WAX_BUTTON":
				m_waxButton.SetEnabled(!m_waxButton.IsEnabled());
				break;
			case "REFRESH_ULLR_COUNT":
				RefreshUllrCount();
				break;
			case "REFRESH_WAX_COUNT":
				BoostButtonModule waxButton = ModuleContext.GetModule<BoostButtonModule>("BoostButton");
				waxButton.RefreshButton();
				break;
			case "ATTEMPT_ENTER_RACE":
				// Challenge data and end time are reloaded first, because a social login may have
				// refreshed them in the session.
				m_globalChallengeData = m_sessionData.globalChallengeData;
				m_globalChallengeEndTime = m_sessionData.globalChallengeEndTime;
				EnterRace();
				break;
			default:
				Debug.LogError("Was not expecting [" + message + "] to be recieved");
				break;
		}
	}

	/// <summary>
	/// Per leaderboard row: shows the GLOBAL medal and hides the prize. The prize is then shown for
	/// the first reward whose inclusive range contains the row's position. Example: reward range
	/// 1–3 and position 2 shows that reward.
	/// </summary>
	public void LeaderBoardItemSetup(LeaderboardManager.LeaderboardItem item)
	{
		ModuleContext mc = item.itemGo.GetComponent<ModuleContext>();
		if (mc == null) {
			return;
		}

		mc.TrySetElementActive("MEDAL", true);
		mc.GetSpriteController("MEDAL").SetSprite("GLOBAL");
		mc.TrySetElementActive("PRIZE", false);
		
		foreach (GlobalChallengeData.GlobalChallengeReward reward in m_gameManager.SessionData.globalChallengeData.rewards) {
			if (item.position >= reward.startPosition && item.position <= reward.endPosition) {
				mc.TrySetElementActive("PRIZE", true);
				mc.GetSpriteController("PRIZE_ICON").SetSprite(reward.itemName);
				mc.GetElement<UILabel>("PRIZE_COUNT").text = reward.itemQuantity.ToString();
				break;
			}
		}

		m_leaderboardItemContexts.Add(mc);
	}
}

/// <summary>
/// GlobalChallengeRaceResultData
/// 
/// This class should encapsulate all of the data that can be returned from BRADALIN
/// for race results.
/// </summary>
public class GlobalChallengeRaceResultData
{
	public readonly float time;
	public readonly int position;
	public readonly int pid;
	public readonly string name;
	public readonly string ghost;

	/// <summary>
	/// Keys used to read the response dictionary.
	/// </summary>
	public const string PID = "PID";
	public const string TIME = "Time";
	public const string NAME = "Name";
	public const string POSITION = "Position";
	public const string GHOST = "Ghost";

	/// <summary>
	/// Expects a List of dictionaries and reads only the first row. Time, Position, PID and Name
	/// must be present; Ghost is optional and stays null when absent.
	/// </summary>
	public GlobalChallengeRaceResultData(object rawData)
	{
		List<Dictionary<string, object>> results = rawData as List<Dictionary<string, object>>;

		// Response should return all 0 since a player can only have one result
		Dictionary<string, object> data = results[0];
		time = Convert.ToSingle(data[TIME]);
		position = Convert.ToInt32(data[POSITION]);
		pid = Convert.ToInt32(data[PID]);
		name = Convert.ToString(data[NAME]);
		if (data.ContainsKey(GHOST)) {
			ghost = Convert.ToString(data[GHOST]);
		}
	}
}
