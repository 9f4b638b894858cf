/*
 * Builds the post-race results screen. Start saves any improved results and the player rating.
 * PopulateWithGameData then reads the session's race results and the saved level stats, grants
 * medal, perfect-obstacle and perfect-race rewards, and queues a timed chain of steps on a
 * UIAnimationSequencer that reveals the time, medals, time-to-beat, prizes and leaderboard in
 * order. Step callbacks such as FireRulesEvent and SetSpriteController share the (data, target,
 * time) shape the sequencer calls later, so their sprite and rules changes happen when the step
 * runs, not when it is queued. The sequencer must exist before PopulateWithGameData runs, and
 * currency counts are read before it so the player bar can show old and new totals. The
 * leaderboard toggle slides two containers between their captured start positions and a center
 * point, and TransitionScreen hands the possibly raised campaign level to the next screen.
 */
using TalviNia;
using UnityEngine;
using System;
using Tutorial;
using System.Text;

public class LevelResultsScreen : ScreenContext
{
	
	public UILabel m_trackPassStatusLabel = null;
	public LeaderboardManager m_leaderboardManager = null;
	public ModuleContext m_medalContainer = null;
	public ModuleContext m_perfectContainer = null;
	public ModuleContext m_perfectRaceContainer = null;
	public ModuleContext m_prizeContainer = null;
	public ModuleContext m_timeContainer = null;
	public ModuleContext m_timeToBeatContainer = null;
	public ModuleContext m_leaderboardModule = null;
	
	public ResultsBannerModule m_bannerModule = null;
	
	public GameObject m_newBestTimeCallout = null;
	
	public GameObject m_leaderboardContainer = null;
	public GameObject m_contentContainer = null;
	public GameObject m_statsContainer = null;
	public Transform m_centerPoint = null;
	
	
	/// <summary>
	/// Created with AddComponent in Start rather than assigned in the inspector; every AddStep call
	/// in PopulateWithGameData depends on it already existing.
	/// </summary>
	private UIAnimationSequencer m_animationSequencer = null;
	
	public float m_medalDelay = 1.0f;
	
	/// <summary>
	/// Index matches race id and mission index 0, 1, 2; it picks sprite names and the "&lt;name
	/// lowercased&gt;_time_id" localisation key, e.g. index 1 gives "SILVER" and "silver_time_id".
	/// </summary>
	private string[] m_medalToMissionMap = {"BRONZE", "SILVER", "GOLD"};
	
	/// <summary>
	/// Starts from saved campaign progress, is raised by one when bronze (race 0) is newly
	/// completed, and is handed on in TransitionScreen.
	/// </summary>
	private int m_potentialCampaignLevel;
	
	/// <summary>
	/// Captured in PopulateWithGameData before any tween moves the containers, so CloseLeaderboard
	/// can return them to their layout positions.
	/// </summary>
	private Vector3 m_leaderboardContainer_StartPos;
	private Vector3 m_statsContainer_StartPos;

	public override void Start()
	{
		base.Start();
		
		// Read here, before PopulateWithGameData may increment it.
		m_potentialCampaignLevel = m_gameManager.SavedData.CampaignData.myCampaignProgress;

		// save results
		if (!m_gameManager.SessionData.raceResultsData.error)
		{
			// Level results and ghost are written only when the run set a new best time or skill;
			// when the results carry the error flag, nothing in this block is saved, not even the
			// rating.
			if (m_gameManager.SessionData.raceResultsData.setBestTime || m_gameManager.SessionData.raceResultsData.setBestSkill)
			{
				m_gameManager.SavedData.SaveLevelResults(m_gameManager.SessionData.currentNode.id, m_gameManager.SessionData.raceResultsData.ghostForResult);
			}
			
			#region Skill Rating
			
			// Saved on every non-error run, whether or not a best was set.
			m_gameManager.SavedData.SavePlayerRating();
			
			#endregion
		}
		
		// setup player bar
		PlayerBarModule playerBar = ModuleContext.GetModule<PlayerBarModule>("PlayerBar");
		playerBar.AutoPopulate();
		
		// store off player's currency counts
		int starterCurrencyCount    = m_gameManager.SavedData.PersistentPlayerData.loot;
		int premiumCurrencyCount    = m_gameManager.SavedData.PersistentPlayerData.premiumCurrency;
		
		// Must be added before PopulateWithGameData, which queues all of its steps on this
		// sequencer.
		m_animationSequencer = gameObject.AddComponent<UIAnimationSequencer>();
		
        // Calls GiveCurrency during setup, so the saved loot and premium currency change here,
        // before any animation plays.
        PopulateWithGameData();
		
		// Given the count from before the rewards and the one after, e.g. loot 100 before and 150
		// after a 50-currency medal.
		playerBar.SetLootCount(starterCurrencyCount, m_gameManager.SavedData.PersistentPlayerData.loot);
		playerBar.SetPremiumCount(premiumCurrencyCount, m_gameManager.SavedData.PersistentPlayerData.premiumCurrency);

		// Each leaderboard row built by the manager is passed to LeaderBoardItemSetup to get its
		// medal sprite.
		m_leaderboardManager.LeaderboardItemSetup += LeaderBoardItemSetup;
		
		// An interstitial ad is shown only when the session's ad setup asks for a video, using
		// that setup's zone key.
		if (m_gameManager.SessionData.adScreenSetup.playVideo == true)
		{
			Singleton<ChartboostRoadhouseManager>.Instance.ShowInterstitial(m_gameManager.SessionData.adScreenSetup.zoneKey);
		}
	}
	
	/// <summary>
	/// Appends headerText to the label's existing header text rather than replacing it; a null or
	/// empty argument leaves that part of the module untouched.
	/// </summary>
	private void SetupStatsContainer(ModuleContext module, string headerText, string value, string iconState)
	{
		if (string.IsNullOrEmpty(headerText) == false)
		{
			module.GetElement<UILabel>("HEADER").text = module.GetElement<UILabel>("HEADER").text + headerText;
		}
		
		if (string.IsNullOrEmpty(value) == false)
		{
			module.GetElement<UILabel>("VALUE").text = value;
		}
		
		if (string.IsNullOrEmpty(iconState) == false)
		{
			module.GetComponent<SpriteController>().SetSprite(iconState);
		}
	}
	
    /// <summary>
    /// Grants rewards immediately but only queues their display, so the queue order here is the
    /// on-screen order: time, medals, bonus, time-to-beat, prize, perfects, perfect race,
    /// leaderboard. It ends by updating the session's loss streak.
    /// </summary>
    private void PopulateWithGameData()
	{
        // grab the race results data for this race
        SessionData.RaceResultsData raceResults = m_gameManager.SessionData.raceResultsData;
		
		// The scene rule is found through the content of the node's first mission; its data
		// supplies the perfectRewards and ullrRewards amounts used below.
		Rules.Scene sceneRule = Rules.RulesManager.Instance().GetByName<Rules.Scene>(m_gameManager.SessionData.currentNode.missionList[0].content);
		
		// find level results data
		int nodeId = m_gameManager.SessionData.currentCampaign != null && m_gameManager.SessionData.currentMission != null ? m_gameManager.SessionData.currentNode.id : 0;
		// When there is no current campaign or mission, slot 0 of LevelResults is read instead of
		// the current node's.
		LevelResultsStats resultsData = Singleton<GameManager>.Instance.SavedData.LevelResults[nodeId];
		
		// Perfect only when the skill average is exactly 100.
		bool isPerfectRun = raceResults.levelSkillAverage == 100;
		// Race ids 0, 1 and 2 follow the bronze, silver, gold order of m_medalToMissionMap.
		bool hasBronzeMedal = raceResults.completedRaceIDs.Contains(0);
		bool hasSilverMedal = raceResults.completedRaceIDs.Contains(1);
		bool hasGoldMedal = raceResults.completedRaceIDs.Contains(2);
		bool defeatedGhost = raceResults.defeatedGhost;
		bool earnedMedalThisRun = raceResults.newCompletedRaceIDs.Count > 0;
		
		// fire screen events
		if (hasGoldMedal && raceResults.newCompletedRaceIDs.Contains(2))
		{
			// Fires only when gold was gained this run; a gold from an earlier run is in
			// completedRaceIDs but not in newCompletedRaceIDs. Events fire gold first, then
			// silver, then bronze.
			FireScreenEvent("win_gold");
		}
		
		if (hasSilverMedal && raceResults.newCompletedRaceIDs.Contains(1))
		{
			FireScreenEvent("win_silver");
		}
		
		if (hasBronzeMedal && raceResults.newCompletedRaceIDs.Contains(0))
		{
			FireScreenEvent("win_bronze");
		}
		
		if (isPerfectRun)
		{
			FireScreenEvent("perfect_run");
			
			// An extra event once the Gold unlock has been passed.
			if (Singleton<TutorialManager>.Instance.IsUnlocked(UnlockType.Gold.ToString()))
			{
				FireScreenEvent("perfect_run_post_gold");
			}
		}
		
		if (defeatedGhost && earnedMedalThisRun)
		{
			// Beating the ghost alone does not fire this; a medal must also have been earned this
			// run.
			FireScreenEvent("defeated_ghost");
		}
	
		if (m_gameManager.SessionData.raceResultsData.win)
		{
			// The win or lose event is aimed at the audio controller's object.
			FireScreenEvent("on_win", SingletonMonoBehaviour<AudioController>.Instance.gameObject);
		}
		else
		{
			FireScreenEvent("on_lose", SingletonMonoBehaviour<AudioController>.Instance.gameObject);
		}


		// ANIMATION TIME!
		MedalButtonReleased();
		// A step with no action, only a time value of 1, queued ahead of the time section.
		m_animationSequencer.AddStep(null, null, null, 1f);


		#region Time Section

		string timeString = string.Empty;
		int hh, mm, ss, ms;
		// Only the formatted string is used from this call; the split fields are just out
		// parameters.
		Utilities.TimeHelper.GetTimeFormat(raceResults.levelTime, out hh, out mm, out ss, out ms, out timeString, new StringBuilder(12));

		// Hidden now so the queued SetActive step reveals it when the sequence reaches it.
		m_timeContainer.gameObject.SetActive(false);
		m_timeContainer.GetElement<UILabel>("VALUE").text = timeString;
		
		m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, m_timeContainer.gameObject, 0.5f);
		m_animationSequencer.AddStep(FireRulesEvent,  "time_sequence", m_timeContainer.gameObject);
		m_animationSequencer.AddStep(FireRulesEvent,  "invoke", m_timeContainer.gameObject);

		// Lower time is better, so the callout is queued only when this run beat the previous
		// best.
		if (raceResults.levelTime < raceResults.levelBestTime)
		{
			m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, m_newBestTimeCallout, 0.5f);
			m_animationSequencer.AddStep(FireRulesEvent,  "new_best_time_sequence", m_newBestTimeCallout.gameObject);
			m_animationSequencer.AddStep(FireRulesEvent,  "invoke", m_newBestTimeCallout.gameObject);	
		}
		
		#endregion


		#region Medal Sequence
		
		// Collects medal and bonus mission rewards, which are granted together in one GiveCurrency
		// call after the loops.
		Rules.KeyValueData mainData = new Rules.KeyValueData("reward", "types");

		// Handle the counter for the prize
		UILabel prizeContainerValueLabel = m_prizeContainer.GetElement<UILabel>("VALUE");
		// The counter starts at 0; later UpdateLabel steps show the running totals.
		prizeContainerValueLabel.text = "0";

		int totalTickets = 0;
		int totalCurrency = 0;
		int totalPremiumCurrency = 0;
		string scoreString;
		// Cleared at the first unearned medal, so only that medal can reset
		// startUnfinishedMedalIndex.
		bool prizeContainerActive = true;
		
		// Stays -1 when no medal is picked for detail display, which makes the time-to-beat area
		// fall back to the ghost or best time.
		int startUnfinishedMedalIndex = -1;
		
		for(int i = 0; i < m_medalToMissionMap.Length; ++i)
		{
			SpriteController curSpriteController = m_medalContainer.GetSpriteController( m_medalToMissionMap[ i ] );
			// Hidden so a queued SetActive step reveals each medal in turn.
			curSpriteController.gameObject.SetActive(false);
			
			if(raceResults.newCompletedRaceIDs.Contains(i))
			{
				// newCompletedMissions runs parallel to newCompletedRaceIDs, so the position of
				// the race id finds its mission.
				int newRaceIndex = raceResults.newCompletedRaceIDs.IndexOf(i);
				Rules.Mission currentMission = raceResults.newCompletedMissions[newRaceIndex];
				
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, curSpriteController.gameObject);
				m_animationSequencer.AddStep(SetSpriteController, "ACTIVE", curSpriteController.gameObject, 0.5f);
				m_animationSequencer.AddStep(FireRulesEvent,  "medal_sequence", curSpriteController.gameObject);
				m_animationSequencer.AddStep(FireRulesEvent,  "invoke", curSpriteController.gameObject);

				scoreString = currentMission.rewards.GetMaybe("Ticket");
				// A missing reward counts as 0; a non-numeric value would make Convert.ToInt32
				// throw.
				int ticketScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
				
				scoreString = currentMission.rewards.GetMaybe("Currency");
				int currencyScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
				
				scoreString = currentMission.rewards.GetMaybe("PremiumCurrency");
				int premiumCurrencyScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
				
				// Totals build up across medals so the label shows a running sum, e.g. bronze 5
				// tickets then silver 10 gives label steps "5" then "15".
				totalTickets += ticketScore;
				totalCurrency += currencyScore;
				totalPremiumCurrency += premiumCurrencyScore;
				
				// Only one currency kind is shown per medal, tickets first, but all three kinds
				// are still added to the totals and granted.
				if (ticketScore > 0)
				{
					m_animationSequencer.AddStep(SetSpriteController, "Ticket", m_prizeContainer.gameObject);
					m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalTickets.ToString(), prizeContainerValueLabel.gameObject);
				}
				else if (currencyScore > 0)
				{
					m_animationSequencer.AddStep(SetSpriteController, "Currency", m_prizeContainer.gameObject);
					m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalCurrency.ToString(), prizeContainerValueLabel.gameObject);
				}
				else if (premiumCurrencyScore > 0)
				{
					m_animationSequencer.AddStep(SetSpriteController, "PremiumCurrency", m_prizeContainer.gameObject);
					m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalPremiumCurrency.ToString(), prizeContainerValueLabel.gameObject);
				}

				// Ends as the last newly completed medal, e.g. new bronze and silver give 1.
				startUnfinishedMedalIndex = i;
			}
			else if(resultsData.ratingAchieved > i)
			{
				// Medals earned on earlier runs (rating above the index) get OBTAINED now; only
				// their reveal is queued. With ratingAchieved 2, indices 0 and 1 take this branch.
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, curSpriteController.gameObject, 1f);
				m_animationSequencer.AddStep(FireRulesEvent,  "medal_sequence", curSpriteController.gameObject);
				curSpriteController.SetSprite("OBTAINED");
			}
			else
			{
				// Medals not yet earned are shown as DEACTIVE.
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, curSpriteController.gameObject, 1f);
				m_animationSequencer.AddStep(FireRulesEvent,  "medal_sequence", curSpriteController.gameObject);
				curSpriteController.SetSprite("DEACTIVE");
				
				if(prizeContainerActive)
				{
					// Only when nothing was newly completed does the first unearned medal become
					// the detail index; e.g. rating 1 and no new medals gives index 1, silver.
					if(raceResults.newCompletedMissions.Count == 0)
					{
						// reset the index because we didn't fill anything in
						startUnfinishedMedalIndex = i;
					}
					
					prizeContainerActive = false;
				}
			}
		}

		// Bonus mission rewards need all three medals, a beaten ghost and a bonus mission; they
		// join the same totals, so the prize label continues from the medal sum.
		if(resultsData.ratingAchieved >= 3 && defeatedGhost && raceResults.bonusMission != null)
		{
			Rules.Mission currentMission = raceResults.bonusMission;
			
			scoreString = currentMission.rewards.GetMaybe("Ticket");
			int ticketScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
			
			scoreString = currentMission.rewards.GetMaybe("Currency");
			int currencyScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
			
			scoreString = currentMission.rewards.GetMaybe("PremiumCurrency");
			int premiumCurrencyScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
			
			totalTickets += ticketScore;
			totalCurrency += currencyScore;
			totalPremiumCurrency += premiumCurrencyScore;
			
			if (ticketScore > 0)
			{
				m_animationSequencer.AddStep(SetSpriteController, "Ticket", m_prizeContainer.gameObject);
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalTickets.ToString(), prizeContainerValueLabel.gameObject);
			}
			else if (currencyScore > 0)
			{
				m_animationSequencer.AddStep(SetSpriteController, "Currency", m_prizeContainer.gameObject);
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalCurrency.ToString(), prizeContainerValueLabel.gameObject);
			}
			else if (premiumCurrencyScore > 0)
			{
				m_animationSequencer.AddStep(SetSpriteController, "PremiumCurrency", m_prizeContainer.gameObject);
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalPremiumCurrency.ToString(), prizeContainerValueLabel.gameObject);
			}
		}
		
		if(startUnfinishedMedalIndex != -1)
		{
			// The detail view takes over the time-to-beat labels and avatar for the chosen medal.
			DisplayMissionDetails(startUnfinishedMedalIndex);
			// The passed or not-passed text depends on the win flag, with the track name put in
			// place of ${trackName}.
			m_trackPassStatusLabel.text = LocManager.Instance.GetSubstitutedLocString(m_gameManager.SessionData.raceResultsData.win ? "passed_id" : "passed_not_id", new string[] { "${trackName}" }, new string[] { LocManager.Instance.GetLocString(m_gameManager.SessionData.currentNode.locName.id) });
		}
		else if (m_gameManager.SessionData.raceSetupData.enableGhost)
		{
			// With no medal to detail and a ghost race, the target is the ghost's goal value.
			m_timeToBeatContainer.GetElement<UILabel>("VALUE").text = FormatTimeString(m_gameManager.SessionData.raceSetupData.targetGoal.goalValue);
			
			// Shows the best-time header when the ghost belongs to the signed-in user, otherwise
			// the friend-time header.
			if(m_gameManager.SessionData.raceSetupData.targetGoal.opponent.socialID == Singleton<OnlineManager>.Instance.User.socialID)
			{
				m_timeToBeatContainer.GetElement<UILabel>("HEADER").text = LocManager.Instance.GetLocString("best_time_id");
			}
			else
			{
				m_timeToBeatContainer.GetElement<UILabel>("HEADER").text = LocManager.Instance.GetLocString("friend_time_id");
			}
			
			UITexture texture = m_timeToBeatContainer.GetElement<UITexture>("AVATAR");
			
			m_gameManager.SessionData.raceSetupData.targetGoal.opponent.GetPicture(texture);
			
			// Won only when the goal is strictly greater than the run time, e.g. goal 62.5 and
			// time 61.0 wins, while equal times lose.
			m_trackPassStatusLabel.text = LocManager.Instance.GetSubstitutedLocString(m_gameManager.SessionData.raceSetupData.targetGoal.goalValue > raceResults.levelTime ? "ghost_won_title_id" : "ghost_lost_title_id", new string[] { "${trackName}" }, new string[] { LocManager.Instance.GetLocString(m_gameManager.SessionData.currentNode.locName.id) });
		}
		else
		{
			// With no medal and no ghost, the saved best time for this level is shown.
			m_timeToBeatContainer.GetElement<UILabel>("VALUE").text = FormatTimeString(resultsData.bestTime);
			m_timeToBeatContainer.GetElement<UILabel>("HEADER").text = LocManager.Instance.GetLocString("best_time_id");
			
			m_trackPassStatusLabel.text = LocManager.Instance.GetSubstitutedLocString("passed_id", new string[] { "${trackName}" }, new string[] { LocManager.Instance.GetLocString(m_gameManager.SessionData.currentNode.locName.id) });
		}
		
		
		m_animationSequencer.AddStep(null, null, null, 1f);
		// Hidden so the following SetActive step reveals it.
		m_timeToBeatContainer.gameObject.SetActive(false);
		m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, m_timeToBeatContainer.gameObject, 0.5f);
		m_animationSequencer.AddStep(FireRulesEvent,  "time_to_beat_sequence", m_timeToBeatContainer.gameObject);
		m_animationSequencer.AddStep(FireRulesEvent,  "invoke", m_timeToBeatContainer.gameObject);
		
		// A step with no target and zero time whose callback fires the medal_sequence_complete
		// screen event at this point in the queue.
		m_animationSequencer.AddStep(null, null, null, 0f, MedalSequenceComplete);
		m_animationSequencer.AddStep(FireRulesEvent,  "new_best_time_sequence", m_newBestTimeCallout.gameObject);
		m_animationSequencer.AddStep(FireRulesEvent,  "invoke", m_newBestTimeCallout.gameObject);	
		
		// add tickets here, if any
		m_prizeContainer.gameObject.SetActive(false);
		// PrizeSequenceComplete is attached to the prize reveal step and fires the
		// prize_sequence_complete screen event.
		m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, m_prizeContainer.gameObject, 0.5f, PrizeSequenceComplete);
		m_animationSequencer.AddStep(FireRulesEvent,  "prize_sequence_complete", m_prizeContainer.gameObject);
		m_animationSequencer.AddStep(FireRulesEvent,  "invoke", m_prizeContainer.gameObject);
		
		// Amounts are appended to mainData here and granted straight away, while their display is
		// still only queued.
		GameLogicFunctions.AppendTicketsToKeyValueData(ref mainData, totalTickets);
		GameLogicFunctions.AppendCurrencyToKeyValueData(ref mainData, totalCurrency);
		GameLogicFunctions.AppendPremiumCurrencyToKeyValueData(ref mainData, totalPremiumCurrency);
		
		GameLogicFunctions.GiveCurrency(mainData, true);

		#endregion


		#region Leaderboards Section
		
		// The content container animation is queued only once the Creds unlock has been passed.
		if(Singleton<TutorialManager>.Instance.IsUnlocked(UnlockType.Creds.ToString()))
		{
			m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.PlayAnimation, null, m_contentContainer);
		}
		
		#endregion
		
		#region Bonus Section
		
		// Perfect-obstacle rewards scale with successful events, e.g. 7 successes at 2 tickets
		// each gives 14 tickets.
		if(Singleton<TutorialManager>.Instance.IsUnlocked(UnlockType.Creds.ToString()))
		{
			Rules.KeyValueData data = new Rules.KeyValueData("reward", "types");
			
			int numAchieved = raceResults.allObstacleStats.numSuccessfulEvents;
			string perfectString = sceneRule.data.GetByType("perfectRewards", "Ticket");
			int perfectAmount = string.IsNullOrEmpty(perfectString) == false ? System.Convert.ToInt32(perfectString) : 0;
			int totalPerfectTickets = numAchieved * perfectAmount;
			
			perfectString = sceneRule.data.GetByType("perfectRewards", "Currency");
			perfectAmount = string.IsNullOrEmpty(perfectString) == false ? System.Convert.ToInt32(perfectString) : 0;
			int totalPerfectSilver = numAchieved * perfectAmount;
			
			perfectString = sceneRule.data.GetByType("perfectRewards", "PremiumCurrency");
			perfectAmount = string.IsNullOrEmpty(perfectString) == false ? System.Convert.ToInt32(perfectString) : 0;
			int totalPerfectPremium = numAchieved * perfectAmount;
			
			UILabel perfectValueLabel = m_perfectContainer.GetElement<UILabel>("VALUE");
			perfectValueLabel.text = "0";
			
			// Only one kind is displayed, tickets first, then currency, then premium; all three
			// are granted below.
			if (totalPerfectTickets > 0)
			{
				m_animationSequencer.AddStep(SetSpriteController, "Ticket", m_perfectContainer.gameObject);
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalPerfectTickets.ToString(), perfectValueLabel.gameObject);
			}
			else if (totalPerfectSilver > 0)
			{
				m_animationSequencer.AddStep(SetSpriteController, "Currency", m_perfectContainer.gameObject);
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalPerfectSilver.ToString(), perfectValueLabel.gameObject);
			}
			else if (totalPerfectPremium > 0)
			{
				m_animationSequencer.AddStep(SetSpriteController, "PremiumCurrency", m_perfectContainer.gameObject);
				m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, totalPerfectPremium.ToString(), perfectValueLabel.gameObject);
			}
			
			UILabel counterLabel = m_perfectContainer.GetElement<UILabel>("COUNTER");
			// Shows successes over total events, e.g. "7/10".
			counterLabel.text = raceResults.allObstacleStats.numSuccessfulEvents + "/" + raceResults.allObstacleStats.numEvents;
			
			UILabel multiplierLabel = m_perfectContainer.GetElement<UILabel>("MULTIPLIER");
			// The multiplier text takes the success count in place of ${multiplier}.
			m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, LocManager.Instance.GetSubstitutedLocString("results_perfects_multiplier_id", new string[] {"${multiplier}"}, new string[]{numAchieved.ToString()}), multiplierLabel.gameObject);
			
			m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, m_perfectContainer.gameObject, 0.5f);
			m_animationSequencer.AddStep(FireRulesEvent,  "perfect_rewards_sequence", m_perfectContainer.gameObject);
			m_animationSequencer.AddStep(FireRulesEvent,  "invoke", m_perfectContainer.gameObject);
			
			// Granted through its own key-value data, apart from the medal rewards.
			GameLogicFunctions.AppendTicketsToKeyValueData(ref data, totalPerfectTickets);
			GameLogicFunctions.AppendPremiumCurrencyToKeyValueData(ref data, totalPerfectPremium );
			GameLogicFunctions.AppendCurrencyToKeyValueData(ref data, totalPerfectSilver);
			GameLogicFunctions.GiveCurrency(data, true);
		}
		
		
		#endregion


		#region Ullr
		
		// Stays empty unless the perfect-race grant below runs; its Count later decides whether
		// perfect_medal fires.
		Rules.KeyValueData ullrData = new Rules.KeyValueData("reward", "types");

		
#region Ullr Medal Animation
		
		// The whole perfect-race section runs only once the PerfectRace unlock has been passed.
		if (Singleton<TutorialManager>.Instance.IsUnlocked(UnlockType.PerfectRace.ToString()))
		{
			SpriteController curSpriteController = m_medalContainer.GetSpriteController("ULLR");
			curSpriteController.gameObject.SetActive(false);
			
			UILabel ullrPerfectValueLabel = m_perfectRaceContainer.GetElement<UILabel>("VALUE");
			ullrPerfectValueLabel.text = "0";
			
			// Granted once per level: the perfectUllr flag is set and saved before granting, so a
			// later perfect run takes the OBTAINED branch.
			if(isPerfectRun && !resultsData.perfectUllr)
			{
				resultsData.perfectUllr = true;
				// Level results are saved again so the new flag persists along with the ghost.
				Singleton<GameManager>.Instance.SavedData.SaveLevelResults(m_gameManager.SessionData.currentNode.id, m_gameManager.SessionData.raceResultsData.ghostForResult);
				
				scoreString = sceneRule.data.GetByType("ullrRewards", "Ticket");
				int ticketScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
				
				scoreString = sceneRule.data.GetByType("ullrRewards", "Currency");
				int currencyScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
				
				scoreString = sceneRule.data.GetByType("ullrRewards", "PremiumCurrency");
				int premiumCurrencyScore = string.IsNullOrEmpty(scoreString) == false ? Convert.ToInt32(scoreString) : 0;
				
				// The label shows this single reward amount, not a running total; one kind is
				// displayed, tickets first.
				if (ticketScore > 0)
				{
					m_animationSequencer.AddStep(SetSpriteController, "Ticket", m_perfectRaceContainer.gameObject);
					m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, ticketScore.ToString(), ullrPerfectValueLabel.gameObject);
				}
				else if (currencyScore > 0)
				{
					m_animationSequencer.AddStep(SetSpriteController, "Currency", m_perfectRaceContainer.gameObject);
					m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, currencyScore.ToString(), ullrPerfectValueLabel.gameObject);
				}
				else if (premiumCurrencyScore > 0)
				{
					m_animationSequencer.AddStep(SetSpriteController, "PremiumCurrency", m_perfectRaceContainer.gameObject);
					m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.UpdateLabel, premiumCurrencyScore.ToString(), ullrPerfectValueLabel.gameObject);
				}
				
				GameLogicFunctions.AppendTicketsToKeyValueData(ref ullrData, ticketScore);
				GameLogicFunctions.AppendPremiumCurrencyToKeyValueData(ref ullrData, premiumCurrencyScore);
				GameLogicFunctions.AppendCurrencyToKeyValueData(ref ullrData, currencyScore);
				GameLogicFunctions.GiveCurrency(ullrData, true);
				
				// FIRE THE EVENT
				m_animationSequencer.AddStep(FireRulesEvent, "invoke", curSpriteController.gameObject);
				curSpriteController.SetSprite("ACTIVE");
			}
			else if(resultsData.perfectUllr)
			{
				curSpriteController.SetSprite("OBTAINED");
			}
			else
			{
				curSpriteController.SetSprite("DEACTIVE");
			}
			
			// The medal is revealed in all three cases; only its sprite state differs.
			m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, curSpriteController.gameObject);
			
			m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, m_perfectRaceContainer.gameObject, 0.5f);
			m_animationSequencer.AddStep(FireRulesEvent,  "ullr_rewards_sequence", m_perfectRaceContainer.gameObject);
		}
		
#endregion

		#endregion

        // Captured here, before any leaderboard tween runs, as the targets for CloseLeaderboard.
        m_leaderboardContainer_StartPos = m_leaderboardContainer.transform.localPosition;
        m_statsContainer_StartPos = m_statsContainer.transform.localPosition;

        GameObject toggle = m_leaderboardModule.GetElement("TOGGLE");
        UIEventListener listener = toggle.GetComponent<UIEventListener>();
        // The toggle's click opens or closes the leaderboard through OnLeaderboardToggle.
        listener.onClick += OnLeaderboardToggle;

        // Hidden now; it is revealed by a queued step only when the Leaderboards unlock has been
        // passed.
        m_leaderboardModule.gameObject.SetActive(false);
        if (Singleton<TutorialManager>.Instance.IsUnlocked(UnlockType.Leaderboards.ToString()))
        {
            m_animationSequencer.AddStep(UIAnimationSequencer.StepTypes.SetActive, true, m_leaderboardModule.gameObject);
            GameObject leaderboardManager = m_leaderboardModule.GetElement("MANAGER");
            // The refresh runs when the sequence reaches it, not during setup.
            m_animationSequencer.AddStep(RefreshLeaderboard, null, leaderboardManager);

            // The leaderboard is not slid open automatically while that tutorial step is active.
            if (!Singleton<TutorialManager>.Instance.ActiveTutorialSteps.ContainsKey("facebookLeaderboard"))
            {
                m_animationSequencer.AddStep(ShowLeaderboard, null);
            }
        }

        // fire perfect event if a perfect race reward was granted
        if (isPerfectRun && ullrData.Count > 0)
        {
            // ullrData can only gain entries in the perfect-race grant branch, so this fires only
            // on the run that earns it.
            FireScreenEvent("perfect_medal");
        }
		
		if (raceResults.newCompletedRaceIDs.Contains(0))
		{
			// A new bronze counts as clearing the node: the campaign screen setup is replaced to
			// play the unlock animation, and the campaign level handed on is raised.
			m_gameManager.SessionData.campaignScreenSetup = new SessionData.CampaignScreenSetup();
			m_gameManager.SessionData.campaignScreenSetup.playUnlockedNewNodeAnimation = true;
			
			m_potentialCampaignLevel++;
		}

        // Loss streak trace: losing A the first time leaves the count at 0 with last = A; losing A
        // again turns 0 into 2; a third loss gives 3. Losing a different node B keeps the count
        // and sets last = B. A win resets both.
        if (!raceResults.win)
        {
            string lastRaceLost = Singleton<GameManager>.Instance.SessionData.lastRaceLost;
			Rules.Node currentNode = Singleton<GameManager>.Instance.SessionData.currentNode;
            if (lastRaceLost == currentNode.name) //lose, same race twice
            {
                if (Singleton<GameManager>.Instance.SessionData.consecutiveLossCount == 0) // first time you lose on a new node, we assume you already lost once
                {
                    Singleton<GameManager>.Instance.SessionData.consecutiveLossCount += 2;
                }
                else
                {
                    Singleton<GameManager>.Instance.SessionData.consecutiveLossCount++;
                }
            }
            //lose, but a new race
            Singleton<GameManager>.Instance.SessionData.lastRaceLost = currentNode.name;
        }
        else // you won
        {
            Singleton<GameManager>.Instance.SessionData.consecutiveLossCount = 0;
            Singleton<GameManager>.Instance.SessionData.lastRaceLost = string.Empty;
        }
    }
	
	/// <summary>
	/// The medal widget carries the mission index whose details are shown.
	/// </summary>
	public void MedalButtonPressed(GameObject source)
	{
		DisplayMissionDetails(source.GetComponent<SelectableMedalWidget>().m_missionID);
	}
	
	/// <summary>
	/// Shows details for the mission targeted in race setup; if no mission in the node matches, the
	/// display is left as it was.
	/// </summary>
	public void MedalButtonReleased()
	{
		for(int i = 0; i < m_gameManager.SessionData.currentNode.missionList.Count; ++i)
		{
			if (m_gameManager.SessionData.currentNode.missionList[i] == m_gameManager.SessionData.raceSetupData.targetGoal.mission)
			{
				DisplayMissionDetails(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// missionID indexes both the node's mission list and m_medalToMissionMap, which has three
	/// entries, so a non-bonus id must be 0 to 2. A bonus mission shows the goal value and opponent
	/// picture, hides the medal sprites and leaves the header unchanged.
	/// </summary>
	private void DisplayMissionDetails(int missionID)
	{
		Rules.Mission currentMission = m_gameManager.SessionData.currentNode.missionList[missionID];
		
		bool isBonusMedal = currentMission.tags.Contains("bonus");
		
		float scoreValue = currentMission.value;
		
		if(isBonusMedal)
		{
			scoreValue = m_gameManager.SessionData.raceSetupData.targetGoal.goalValue;
		}
		
		string scoreString = string.Empty;
		int hh, mm, ss, ms;
		Utilities.TimeHelper.GetTimeFormat(scoreValue, out hh, out mm, out ss, out ms, out scoreString, new StringBuilder(12));
		
		m_timeToBeatContainer.GetElement<UILabel>("VALUE").text = scoreString;
		
		UITexture ghostTexture = m_timeToBeatContainer.GetElement<UITexture>("AVATAR");
		SpriteController medalSprite = m_timeToBeatContainer.GetComponent<SpriteController>();
		
		if(isBonusMedal)
		{
			ghostTexture.enabled = true;
			m_gameManager.SessionData.raceSetupData.targetGoal.opponent.GetPicture(ghostTexture);
			medalSprite.HideAllSprites();
		}
		else
		{
			ghostTexture.enabled = false;
			medalSprite.SetSprite(m_medalToMissionMap[missionID]);
			// e.g. "GOLD" becomes the key "gold_time_id".
			m_timeToBeatContainer.GetElement<UILabel>("HEADER").text = LocManager.Instance.GetLocString(m_medalToMissionMap[missionID].ToLower() + "_time_id");
		}
	}
	
	public override void TransitionScreen(GameObject source)
	{
		// A fresh inventory setup carries the campaign level and must be set before the base
		// transition runs.
		m_gameManager.SessionData.inventoryScreenSetup = new SessionData.InventoryScreenSetup();
		
		m_gameManager.SessionData.inventoryScreenSetup.campaignLevel = m_potentialCampaignLevel;
		
		base.TransitionScreen(source);
	}
	
	private void OnLeaderboardToggle(GameObject go)
	{
		UIToggleButton toggleButton = go.GetComponent<UIToggleButton>();
		
		// The toggle's enabled state after the click decides whether to open or close.
		if (toggleButton.IsEnabled())
		{
			OpenLeaderboard();
		}
		else
		{
			CloseLeaderboard();
		}
	}
	
	private void OpenLeaderboard()
	{
        // Keeps the world y and z, moves x to the center point, then converts to the parent's
        // local space because TweenPosition works in local positions; both containers tween over
        // 0.5 seconds.
        Vector3 position = m_leaderboardContainer.transform.position;
        position.x = m_centerPoint.position.x;
        position = m_leaderboardContainer.transform.parent.InverseTransformPoint(position);
        TweenPosition.Begin(m_leaderboardContainer, 0.5f, position);

        position = m_statsContainer.transform.position;
        position.x = m_centerPoint.position.x;
        position = m_statsContainer.transform.parent.InverseTransformPoint(position);
        TweenPosition.Begin(m_statsContainer, 0.5f, position);
    }
	
	private void CloseLeaderboard()
	{
		// Returns both containers to the local positions captured during setup.
		TweenPosition.Begin(m_leaderboardContainer, 0.5f, m_leaderboardContainer_StartPos);
        TweenPosition.Begin(m_statsContainer, 0.5f, m_statsContainer_StartPos);
    }
	
	/// <summary>
	/// Sequencer callback: sets the target's sprite to the string in data and hands back the given
	/// time unchanged.
	/// </summary>
	private float SetSpriteController(object data, GameObject target, float time)
	{
		SpriteController sprite = target.GetComponent<SpriteController>();
		sprite.SetSprite((string)data);
		return time;
	}
	
	private float ReplayTweens(object data, GameObject target, float time)
	{
		// Includes tweeners on inactive children; each is reset and re-enabled so it plays again
		// from the start.
		UITweener[] tweens = target.GetComponentsInChildren<UITweener>(true);
		
		for (int i = tweens.Length - 1; i > -1; --i)
		{
			tweens[i].Reset();
			tweens[i].enabled = true;
		}
		
		return time;
	}
	
	private float RefreshLeaderboard(object data, GameObject target, float time)
	{
		// The leaderboard manager is taken from the step's target object.
		LeaderboardManager leaderboard = target.GetComponent<LeaderboardManager>();
		leaderboard.Refresh();

        return time;
	}

    private float ShowLeaderboard(object data, GameObject target, float time)
    {
        OpenLeaderboard();
        return time;
    }

    /// <summary>
    /// Does nothing when the target has no RulesObject; otherwise fires the event named in data on
    /// that object's rule list.
    /// </summary>
    private float FireRulesEvent(object data, GameObject target, float time)
	{
		RulesObject rulesObject = target.GetComponent<RulesObject>();
		if (rulesObject != null)
		{
			m_rulesHandle.FireEventOnRuleList((string)data, rulesObject.ObjectDesc.ruleList);
		}
		
		return time;
	}
	
	/// <summary>
	/// Callbacks with no return value are of the shape AddStep takes as a completion callback, as
	/// MedalSequenceComplete and PrizeSequenceComplete are.
	/// </summary>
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
		m_rulesHandle.FireEventOnRuleList("medal_sequence", target.GetComponent<RulesObject>().ObjectDesc.ruleList);
	}
	
	private void MedalSequenceComplete(object data, GameObject target, float time)
	{
		FireScreenEvent("medal_sequence_complete");

    }

    private string FormatTimeString(float time)
    {
        // Only minutes, seconds and milliseconds are shown; TimeSpan.Minutes runs 0 to 59, so
        // whole hours drop out. 75.25 gives "01:15.250" and 9.5 gives "09.500".
        TimeSpan span = TimeSpan.FromSeconds(time);

        if (span.Minutes > 0)
        {
            return string.Format("{0:00}:{1:00}.{2:000}", span.Minutes, span.Seconds, span.Milliseconds);
        }
        else
        {
            return string.Format("{0:00}.{1:000}", span.Seconds, span.Milliseconds);
        }
    }
	
    public void RetryLevel()
    {
        // Returns to the pre-race scene to run the level again.
        m_gameManager.TransitionScene("pre_race_screen", false);
    }
    public void LeaderBoardItemSetup(LeaderboardManager.LeaderboardItem item)
    {
        // Rows without a ModuleContext are left untouched.
        ModuleContext itemModuleContext = item.itemGo.GetComponent<ModuleContext>();
        if (itemModuleContext == null)
        {
            return;
        }

        // Each row shows only the medal, with the ghost and prize elements hidden.
        itemModuleContext.GetElement("GHOST").SetActive(false);
        itemModuleContext.GetElement("MEDAL").SetActive(true);
        itemModuleContext.GetElement("PRIZE").SetActive(false);

        // Medals
        Rules.Node currentNode = Singleton<GameManager>.Instance.SessionData.currentNode;
        int missionId;
        // Counts missions until the first one whose value the score exceeds; with values 60, 50,
        // 40, a score of 45 stops at 2 (SILVER), 30 passes all for 3 (GOLD), and 70 stops at 0
        // (EMPTY).
        for (missionId = 0; missionId < currentNode.missionList.Count; ++missionId)
        {
            if (item.score > currentNode.missionList[missionId].value)
            {
                break;
            }
        }

        // Medals
        switch (missionId)
        {
            case 0:
                itemModuleContext.GetSpriteController("MEDAL").SetSprite("EMPTY");
                break;
            case 1:
                itemModuleContext.GetSpriteController("MEDAL").SetSprite("BRONZE");
                break;
            case 2:
                itemModuleContext.GetSpriteController("MEDAL").SetSprite("SILVER");
                break;
            case 3:
                itemModuleContext.GetSpriteController("MEDAL").SetSprite("GOLD");
                break;
            // A count above 3 leaves the medal sprite as it was.
            default:
                break;
        }
    }
}
