/*
 * Drives the pre-race screen for the current campaign node. It flags ULLR tutorial eligibility,
 * poses the inventory player model, registers a fresh race setup record in session data, fills in
 * the title, cost, medals and mission target, and wires up the leaderboard, ULLR and wax controls.
 * The chosen target goes into m_raceSetupData, which EnterRace completes with ghost, boost and
 * cost handling before it loads the race scene. Leaderboard behaviour runs only while the
 * leaderboard object is active, and the UI is repopulated whenever the leaderboard reports it has
 * been populated.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreRaceScreenContext : ScreenContext 
{
	public LocaliseLabel m_title;
	
	public UIToggleButton m_waxButton;
	
	public LeaderboardManager m_leaderboardManager;

	public Texture m_ticketIconSprite;
	public Texture m_currencyIconSprite;
	public Texture m_premiumCurrencyIconSprite;
	public Texture m_avatarPicture;

	public ModuleContext m_medalContainerModule;
	public ModuleContext m_timeToBeat;
	public ModuleContext m_prizeModule;

	/// <summary>
	/// Created in Start and stored in session data, then filled by DisplayMissionDetails and
	/// EnterRace.
	/// </summary>
	SessionData.RaceSetupData m_raceSetupData;
	
	
	public Transform m_playerPosition;
	/// <summary>
	/// Index of the default target mission; releasing a medal button returns the display to it.
	/// </summary>
	int m_targetMissionID = 0;

	public GameObject m_freerideLogo;

	public LastCallBoostsModule m_lastCallBoostsModule;

	/// <summary>
	/// Looked up in Start; the ULLR toggle and the REFRESH_ULLR_COUNT message both need it to be
	/// set.
	/// </summary>
	ModuleContext m_ullrButtonModule;
	
	public override void Start()
	{
		// At the start of PreRace, we'll determine if there are eligible conditions for ULLR's tutorial.
		Rules.Node nodeData = GameManager.Instance.SessionData.currentNode;
		string lastRaceLost = GameManager.Instance.SessionData.lastRaceLost;
		int consecutiveLoss = GameManager.Instance.SessionData.consecutiveLossCount;
		// Eligibility needs this node to be the last race lost and a loss streak of at least two,
		// so a count of 2 qualifies and 1 does not. This method only sets the flag and never
		// clears it.
		if(nodeData.name == lastRaceLost && consecutiveLoss >= 2)
		{
			GameManager.Instance.SessionData.isElligibleForULLRTutorial = true;
		}
		
		base.Start();
		
		GameObject player = GameManager.Instance.SessionData.InventoryPlayerObject;
		// The shared inventory player object is shown and moved onto this screen's position
		// marker.
		player.SetActive(true);
		player.transform.position = m_playerPosition.position;
		player.transform.rotation = m_playerPosition.rotation;

		GameLogicFunctions.EquipPlayerObjectFromWargearManager(player, true);

		// Written to PlayerPrefs, so the value persists beyond this screen.
		PlayerPrefs.SetInt("dontUseDisplayGear", 1);
		
		// All the other page inputs are forced false and only PreRacePage is forced true, so a
		// single page flag is set.
		player.GetComponent<AnimationController>().ForceInput<bool>("GlobalRaceResultsPage", false);
		player.GetComponent<AnimationController>().ForceInput<bool>("GlobalPreRacePage", false);
		player.GetComponent<AnimationController>().ForceInput<bool>("InventoryPage", false);
		player.GetComponent<AnimationController>().ForceInput<bool>("LandingPage", false);
		player.GetComponent<AnimationController>().ForceInput<bool>("PreRacePage", true);
		
		// A new setup record, typed as a campaign race, replaces any earlier one each time the
		// screen starts.
		m_raceSetupData = new SessionData.RaceSetupData();
		m_raceSetupData.type = SessionData.RaceSetupData.RaceType.Campaign;
		GameManager.Instance.SessionData.raceSetupData = m_raceSetupData;
		
		// Callbacks are hooked before the first population, and Refresh runs after it, so a later
		// populated event can rebuild the UI with leaderboard data.
		if(m_leaderboardManager.gameObject.activeInHierarchy)
		{
			// Enable Ghost Callbacks
			m_leaderboardManager.EnableButtonCallbacks(gameObject, "SelectGhost");
			m_leaderboardManager.OnLeaderboardPopulated += OnLeaderboardPopulated;
			m_leaderboardManager.LeaderboardItemSetup += LeaderBoardItemSetup;
		}
		PopulateUIWithGameData();
		
		if(m_leaderboardManager.gameObject.activeInHierarchy)
		{
			m_leaderboardManager.Refresh();
		}

		GameObject ullrButton = GetElement("Ullr_Button");
		BoostButtonModule boostButtonModule = GetElement("Boost_Button").GetComponent<BoostButtonModule>();
		boostButtonModule.RefreshButton();
		m_ullrButtonModule = ullrButton.GetComponent<ModuleContext>();
		UILabel ullrCount = m_ullrButtonModule.GetElement<UILabel>("number");
		// The label shows the stored "u" boost count; the REFRESH_ULLR_COUNT message updates it
		// later.
		ullrCount.text = GameManager.Instance.SavedData.PersistentPlayerData.boosts["u"].Num.ToString();

		// The wax toggle starts on only when at least one "w" boost is owned. With none it starts
		// off and its text is relocalised with buy_wax_id.
		bool waxAvailable = GameManager.Instance.SavedData.PersistentPlayerData.boosts["w"].Num > 0;
		GetElement("WaxToggleButton").SetActive(true);
		m_waxButton.SetEnabled(waxAvailable);
		m_waxButton.OnEnable += SetWaxOnCallback;
		m_waxButton.OnDisable += SetWaxOffCallback;
		if(!waxAvailable )
		{
			m_waxButton.GetComponent<ModuleContext>().GetElement("TEXT").GetComponent<LocaliseLabel>().DoLocaliseLabel("buy_wax_id");
		}
	}

	void OnLeaderboardPopulated()
	{
		// Rebuilds the whole UI because the bonus mission's goal depends on the player's
		// leaderboard placement.
		PopulateUIWithGameData();
	}

	void PopulateUIWithGameData()
	{
		ModuleContext.GetModule("PlayerBar").GetComponent<PlayerBarModule>().AutoPopulate();
		
		Rules.Node nodeData = GameManager.Instance.SessionData.currentNode;

		if(nodeData.locName == null)
		{
			Debug.LogError("<!> There was no localization name entry for : " + nodeData.name);
		}
		
		m_title.locID = nodeData.locName.id;
		m_title.DoLocaliseLabel();
		
		// Only the first cost entry is shown, and its value is converted with Convert.ToSingle.
		if(nodeData.costs.Count > 0)
		{
			Rules.KeyValue cost = nodeData.costs[0];
			SetCostUI(GetCurrencySpriteIcon(cost.key), System.Convert.ToSingle(cost.value));
		}
		else
		{
			ClearCostUI();
		}
		
		Rules.Mission lastMission = null;
		
		// Mission i counts as complete when ratingAchieved > i, so a rating of 2 completes
		// missions 0 and 1.
		LevelResultsStats lvlResults = GameManager.Instance.SavedData.LevelResults[nodeData.id];
		int missionCount = nodeData.missionList.Count;

		// Final count of medals earned
		int medalsEarned = 0;
		// For each mission
		
		for(int i = 0; i < missionCount; i++)
		{
			Rules.Mission mission = nodeData.missionList[i];
			// A mission whose show conditions fail is skipped entirely: its medal is not updated,
			// it is not counted and it cannot become the target.
			if(mission.showConditions.Evaluate("PreRaceScreenContext.InitializeWithGameData", mission, mission, null))
			{
				bool missionCompleted = lvlResults.ratingAchieved > i;
				// Medal slots are indexed by mission position i, and a null slot only skips the
				// sprite update.
				GameObject medal = ModuleContext.GetModule("MedalContainerModule").GetComponent<MedalContainerModule>().GetMedal(i);
				if(medal != null)
				{
					SpriteController sc = medal.GetComponent<SpriteController>();
					sc.SetSprite(missionCompleted ? "ACTIVE" : "DEACTIVE");
				}
				
				if(missionCompleted)
				{
					medalsEarned++;
				}
				// The target is the first shown mission that is incomplete, or that is complete
				// and tagged bonus. With a rating of 1 and missions bronze, silver and gold, it
				// picks index 1. If nothing qualifies, m_targetMissionID keeps its previous value,
				// which is 0 on the first run.
				if(lastMission == null)
				{
					if(!missionCompleted || (missionCompleted && mission.tags.Contains("bonus")))
					{
						m_targetMissionID = i;
						lastMission = mission;
					}
				}
			}
		}
		
		// Falls back to finding the medal container by module name when the field is unassigned.
		if(m_medalContainerModule == null)
		{
			m_medalContainerModule = ModuleContext.GetModule("MedalContainerModule").GetComponent<MedalContainerModule>();
		}
		//Handle ULLR medal
		(m_medalContainerModule.GetSpriteController("ULLR") as SpriteController).SetSprite(lvlResults.perfectUllr ? "ACTIVE" : "DEACTIVE");
		
		DisplayMissionDetails(m_targetMissionID);
	}

	void SetGoalUI(string goalType, float goalValue)
	{
		string strValue = string.Empty;
		if(goalType.Contains("Time"))
		{
			strValue = Utilities.MathHelper.FormatToDecimalPlace(goalValue, 3);
		}
		else
		{
			strValue = Utilities.MathHelper.FormatToDecimalPlace(goalValue, 2) + "%";
		}
		
		SetText("label_goal_value", strValue);
	}
	
	void SetCostUI(string costIcon, float costValue)
	{
		SetImage("img_track_cost_icon", costIcon);
		SetTextLocID("label_track_cost_title", "cost_id", ScreenContext.TextCaseFormat.Upper);
		SetText("label_track_cost", costValue.ToString());
	}
	
	void ClearCostUI()
	{
		// Blanks the icon, title and value so that an earlier node's cost does not remain on
		// screen.
		SetImage("img_track_cost_icon", string.Empty);
		SetText("label_track_cost_title", string.Empty);
		SetText("label_track_cost", string.Empty);
	}
	
	string GetCurrencySpriteIcon(string type)
	{
		// Unknown cost keys leave this empty, and SetCostUI passes the empty name straight to the
		// image element.
		string spriteIcon = string.Empty;
		
		switch(type)
		{
		case "Ticket":
			spriteIcon = m_ticketIconSprite.name;
			break;
		case "PremiumCurrency":
			spriteIcon = m_premiumCurrencyIconSprite.name;
			break;
		case "Currency":
			spriteIcon = m_currencyIconSprite.name;
			break;
		}
		
		return spriteIcon;
	}
	
	public void ReturnToPreviousScreen()
	{
		// The race type is reset to NoneSelected before returning to the campaign screen.
		GameManager.Instance.SessionData.raceSetupData.type = SessionData.RaceSetupData.RaceType.NoneSelected;
		GameManager.Instance.TransitionScene("campaign_screen");
	}
	
	public void EnterStoreScreen()
	{
		Debug.Log("No store screen currently implemented");
	}

	public void TryDisplayBoostPopup()
	{
		// If the cost check passes, the boost popup is tried once, because its flag is cleared
		// first. When the popup module declines to show, the race starts at once. If the check
		// fails, the fail reasons drive popups and no race starts.
		List<GameLogicFunctions.CostFailType> fails;
		
		// Confirm the race via the initial cost system
		if(GameLogicFunctions.CostCheck(m_gameManager.SessionData.currentNode.costs , out fails))
		{
			if(m_gameManager.SessionData.preRaceScreenSetupData.displayBoostPopup)
			{
				m_gameManager.SessionData.preRaceScreenSetupData.displayBoostPopup = false;

				if(!m_lastCallBoostsModule.TryDisplay())
				{
					EnterRace();
				}
			}
			else
			{
				EnterRace();
			}
		}
		else
		{
			GameLogicFunctions.ApplyCostFailPopups(fails);
		}

	}
	
	public void EnterRace()
	{
		GameObject go = SingletonMonoBehaviour<AudioController>.Instance.gameObject;	//Very important we call this on the audio controller object.
		go.GetComponent<RulesHandle>().FireEvent("stop_screen_music", go, go);
		
		// Wax use is taken from the toggle state at the moment of entry.
		m_gameManager.SessionData.raceSetupData.usingWax = m_waxButton.IsEnabled();
		if(m_leaderboardManager.gameObject.activeInHierarchy)
		{
			//---Ghost Setup---
			//-----------------
			// Enable Ghost Setup from selected ghost
			m_raceSetupData.enableGhost = true;
			
			// Ghost racing is switched on first and switched off again below if no ghost id ends
			// up set.
			LeaderboardManager.LeaderboardItem ghost = m_leaderboardManager.FindGhostIdentifier();
			
			// Found ghost; continue setup
			if(ghost != null)
			{
				m_raceSetupData.targetGoal.opponent = ghost.user;
				
				// Replace Mission Value with the Leaderboard data if we are racing with a ghost
				if(m_raceSetupData.targetGoal.missionType == GameConst.Enums.MissionTypes.Other)
				{
					// Only goals of type Other take the ghost's score; bronze, silver and gold
					// goals keep their mission value.
					m_raceSetupData.targetGoal.goalValue = ghost.score;
				}
				
				// The ghost id and score are written both to the session's setup data and to the
				// local record.
				m_gameManager.SessionData.raceSetupData.ghostID = m_raceSetupData.ghostID = ghost.identifier;
				m_gameManager.SessionData.raceSetupData.ghostScore = m_raceSetupData.ghostScore = ghost.score;
			}
		}

		// Setup player and ghost

		m_gameManager.SessionData.ClearCharacterData();

		// The player slot is always set; the ghost slot is set only when a ghost id exists.
		m_gameManager.SessionData.SetCharacterData("main_player", "userCharacter");
		
		if (!string.IsNullOrEmpty (m_raceSetupData.ghostID)) {
			m_gameManager.SessionData.SetCharacterData("ghost", "ghostCharacter");
		} else {
			m_raceSetupData.enableGhost = false;
		}
		
		//---ENTERING RACE EVENT START---;
		SendSwrveRaceStartEvent();
	// Check ULLR/Wax
	
	if(m_gameManager.SessionData.raceSetupData.usingUllr)
	{
		// ULLR takes precedence: with both ULLR and wax chosen, one ULLR is spent and the wax
		// count is left unchanged.
		m_gameManager.SavedData.PersistentPlayerData.ModifyUllrs(-1);
	}
	else if(m_gameManager.SessionData.raceSetupData.usingWax)
	{
		m_gameManager.SavedData.PersistentPlayerData.boosts["w"].Num--;
	}

		//---Set Up Costs---
		GameLogicFunctions.ApplyCosts(m_gameManager.SessionData.currentNode.costs);

		//IM INGAME MESSAGES - RUNNING RACE
		FireScreenEvent("enter_race");
	
		// Switches the transition to a manual start trigger and gives the race a fresh session
		// record before the level scene loads.
		Singleton<GameManager>.Instance.TransitionWipe.GetComponent<TransitionMonitor>().UseManualStartEnterTrigger();
		m_gameManager.SessionData.raceSessionData = new SessionData.RaceSessionData();
		m_gameManager.TransitionScene("prototype_level");
	
	}
	
	void SelectGhost(GameObject go)
	{
		// do nothing if leaderboard is not showing
		if(!m_leaderboardManager.gameObject.activeInHierarchy)
		{
			return;
		}
		// Deselect the existing active ghost
		GameObject activeGhostObject = m_leaderboardManager.FindGhostObject();
		
		if(activeGhostObject != null)
		{
			// Disable the callback and remove the enabled sprite
			activeGhostObject.GetComponent<UIToggleButton>().SetEnabled(false);
			activeGhostObject.GetComponent<ModuleContext>().GetElement("GHOST").GetComponent<SpriteController>().SetSprite("GHOST_OFF");
		}
		
		// Mark as selected for goal; if goal is oppenent
		m_leaderboardManager.SetCurrentGhost(go);
	}
	
	void ActivateUllr()
	{
	
		// Turning ULLR off always works, while turning it on needs at least one "u" boost and
		// otherwise opens an instant-buy popup. No boost is spent here; EnterRace spends it.
		if(m_gameManager.SessionData.raceSetupData.usingUllr)
		{
		m_gameManager.SessionData.raceSetupData.usingUllr = false;
		m_ullrButtonModule.SetElementActive("checkmark", false);
		}
		else if(m_gameManager.SavedData.PersistentPlayerData.boosts["u"].Num > 0)
		{
		m_gameManager.SessionData.raceSetupData.usingUllr = true;

		//IM INGAME MESSAGES - ULLR ACTIVATED
		FireScreenEvent("uller_activated");
		m_ullrButtonModule.SetElementActive("checkmark", true);
		}
	else
		{
			InstantBuyHelper.CreateInstantBuyPopup("outOfUllr","ullr_3_summons");
		}
	}
	
	public void MedalButtonPressed(GameObject source)
	{
		// Pressing a medal previews its mission, and releasing it restores the default target.
		SelectableMedalWidget medalWidget = source.GetComponent<SelectableMedalWidget>();
		DisplayMissionDetails(medalWidget.m_missionID);
	}

	public void MedalButtonReleased(GameObject source)
	{
		DisplayMissionDetails(m_targetMissionID);
	}

	void DisplayMissionDetails(int missionID)
	{
		// missionID indexes the current node's mission list directly, so it must be within that
		// list's range.
		Rules.Mission targetMission = m_gameManager.SessionData.currentNode.missionList[missionID];
		Rules.Node nodeData = GameManager.Instance.SessionData.currentNode;
		LevelResultsStats lvlResults = GameManager.Instance.SavedData.LevelResults[nodeData.id];
		
		float goalValue = targetMission.value;
		
		OnlineUser opponentUser = null;
		
		// For a bonus mission with the leaderboard showing, the goal becomes the score of the
		// entry one place above the player, so a placement of 3 targets item 2. With a single
		// entry or a placement of 0, the player's own best time and online user become the target.
		if(m_leaderboardManager.gameObject.activeInHierarchy && targetMission.tags.Contains("bonus"))
		{
			int userRank = m_leaderboardManager.GetPlacement("Self");
			
			// Opponent
			if(m_leaderboardManager.GetLeaderboardItemsCount() > 1 && userRank != 0)
			{
				LeaderboardManager.LeaderboardItem opponent = m_leaderboardManager.GetLeaderboardItem(userRank - 1);
				opponentUser = opponent.user;
				goalValue = opponent.score;
				
			}
			else
			{
				goalValue = lvlResults.bestTime;
				opponentUser = Singleton<OnlineManager>.Instance.User;
			}
		}

		string dsiplayTime;
		int hour, min, sec, ms;
		// goalValue is formatted as a time whatever the mission type, and only the resulting
		// string is used.
		Utilities.TimeHelper.GetTimeFormat(goalValue,out hour,out min,out sec,out ms,out dsiplayTime,new System.Text.StringBuilder(12));

		m_timeToBeat.GetElement<UILabel>("VALUE").text = dsiplayTime;

		// Stays Other whenever an opponent is set or the index is above 2, and EnterRace swaps in
		// the ghost score only for Other.
		GameConst.Enums.MissionTypes goalType = GameConst.Enums.MissionTypes.Other;


		UITexture avatarTexture = m_timeToBeat.GetElement<UITexture>("AVATAR");
		SpriteController medalSpriteController = m_timeToBeat.GetSpriteController("MEDAL");

		if(opponentUser != null)
		{
			avatarTexture.enabled = true;
			opponentUser.GetPicture(avatarTexture);

			medalSpriteController.HideAllSprites();

		}

		else
		{
			string textureName = "PLAYER";
			
			// Indices 0, 1 and 2 map to the bronze, silver and gold sprites and types; any other
			// index keeps the PLAYER sprite.
			switch(missionID)
			{
				case 0:
					textureName = "BRONZE";
					goalType = GameConst.Enums.MissionTypes.Bronze;
					break;
				case 1:
					textureName = "SILVER";
				goalType = GameConst.Enums.MissionTypes.Silver;
					break;
				case 2:
					textureName = "GOLD";
				goalType = GameConst.Enums.MissionTypes.Gold;
					break;

				default:
					break;
			}
			
			avatarTexture.enabled = false;

			medalSpriteController.SetSprite(textureName);
		}

		//Populate prize reward module
		(m_prizeModule.GetSpriteController("ICON") as SpriteController).SetSprite(targetMission.rewards[0].key);
		(m_prizeModule.GetElement<UILabel>("VALUE") as UILabel).text = targetMission.rewards[0].value;

		// Each call overwrites the target goal, so the mission last displayed is the one EnterRace
		// uses.
		m_raceSetupData.targetGoal.goalValue = goalValue;
		m_raceSetupData.targetGoal.mission = targetMission;
		m_raceSetupData.targetGoal.opponent = opponentUser;
		m_raceSetupData.targetGoal.missionType = goalType;
		
	}
	
	static void SendSwrveRaceStartEvent()
	{
	}

	void SetWaxOnCallback(UIToggleButton button)
	{
		// With no wax owned, the toggle is forced back off. If the boost screen is unlocked, the
		// item shop then opens on the Wax category at index 0. Otherwise the callback only fires
		// wax_on.
		if(m_gameManager.SavedData.PersistentPlayerData.boosts["w"].Num <= 0)
		{
			m_waxButton.SetEnabled(false);

			if(Tutorial.TutorialManager.Instance.IsUnlocked(Tutorial.UnlockType.BoostScreen.ToString()))
			{
				FireScreenEvent("transitioning_scene");
				SessionData.ItemShopScreenSetup boostScreenSetup = new SessionData.ItemShopScreenSetup();
				boostScreenSetup.category = "Wax";
				boostScreenSetup.index = 0;
				m_gameManager.SessionData.itemShopScreenSetup = boostScreenSetup;
				m_gameManager.TransitionScene("boost_screen");
			}
		}
		else
		{
			FireScreenEvent("wax_on");
		}
	}
	
	void SetWaxOffCallback(UIToggleButton button)
	{
		FireScreenEvent("wax_off");
	}
	
	public override void ScreenMessageReciever(string message)
	{
		// The base class sees every message first, and any message not matched below is logged as
		// an error.
		base.ScreenMessageReciever(message);
		switch(message)
		{
			case "TOGGLE_WAX_BUTTON":
				m_waxButton.SetEnabled(!m_waxButton.IsEnabled());
				break;
			case "REFRESH_ULLR_COUNT":
				UILabel ullrLabel = m_ullrButtonModule.GetElement<UILabel>("number");
				ullrLabel.text = GameManager.Instance.SavedData.PersistentPlayerData.boosts["u"].Num.ToString();
				break;
				
			case "REFRESH_WAX_COUNT":
				ModuleContext.GetModule<BoostButtonModule>("BoostButton").RefreshButton();
			break;
				
			default:
				Debug.LogError("Was not expecting [" + message + "] to be recieved");
				break;
		}
    }

	public override void Update()
	{
		base.Update();

        //Freeride hides the whole leaderboard
        m_freerideLogo.SetActive(!m_leaderboardManager.gameObject.activeInHierarchy);

	}

	public void LeaderBoardItemSetup(LeaderboardManager.LeaderboardItem item)
	{
        // Items without a ModuleContext are left untouched.
        ModuleContext target = item.itemGo.GetComponent<ModuleContext>();
		if(target == null)
        {
            return;
        }

		Rules.Node nodeData = GameManager.Instance.SessionData.currentNode;
		LevelResultsStats lvlResults = GameManager.Instance.SavedData.LevelResults[nodeData.id];

		// An entry scoring above the player's best time gets no ghost icon and has its button
		// callback disabled, so it cannot be picked as a ghost.
		if(item.score > lvlResults.bestTime)
		{
			target.GetElement("GHOST").SetActive(false);
            item.itemGo.GetComponent<GenericButtonCallback>().enabled = false;
        }
		else
		{	
			target.GetElement("GHOST").SetActive(true);

		}



		target.GetElement("MEDAL").SetActive(true);
		target.GetElement("PRIZE").SetActive(false);


		int missionCount = nodeData.missionList.Count;

		// medalIndex counts the leading missions whose value the score does not exceed. With
		// values 60, 50 and 40, a score of 55 stops at 1 (bronze) and 35 reaches 3 (gold). An
		// index above 3 matches no case and leaves the sprite unchanged.
		int medalIndex = 0;
		while( medalIndex < missionCount)
		{

			if(item.score > nodeData.missionList[medalIndex].value)
			{
				break;
			}
			medalIndex++;
		}

		switch(medalIndex)
		{
			case 0: //empty
			{
				target.GetSpriteController("MEDAL").SetSprite("EMPTY");
			}
			break;

			case 1: //bronze
			{
				target.GetSpriteController("MEDAL").SetSprite("BRONZE");
			}
			break;

			case 2: //silver
			{
				target.GetSpriteController("MEDAL").SetSprite("SILVER");
			}
			break;

			case 3: //gold
			{
				target.GetSpriteController("MEDAL").SetSprite("GOLD");
			}
			break;
		}


	}
}
