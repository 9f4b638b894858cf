using System.Collections.Generic;
using UnityEngine;
using Rules;
using TalviNia;
using Tutorial;

/// <summary>
/// Game rules shared by the screens: prices and rewards kept as KeyValueData by currency
/// ("Ticket", "Currency" = creds, "PremiumCurrency" = gold; costs also by the server's names "tickets",
/// "creds", "gold"), the player's gear rating, medal counts, equipping the character models, and
/// setting up a level by name.
/// </summary>
public static class GameLogicFunctions
{
	public enum CostFailType
	{
		Not_Enough_Credits,
		Not_Enough_Gold,
		Not_Enough_Tickets
	}

	static PlayerData Player
	{
		get { return Singleton<GameManager>.Instance.SavedData.PersistentPlayerData; }
	}

	public static void AppendTicketsToKeyValueData(ref KeyValueData data, int quantity)
	{
		AppendToKeyValueData(ref data, GameConst.CurrencyTypes.TICKET, quantity);
	}

	public static void AppendCurrencyToKeyValueData(ref KeyValueData data, int quantity)
	{
		AppendToKeyValueData(ref data, GameConst.CurrencyTypes.CURRENCY, quantity);
	}

	public static void AppendPremiumCurrencyToKeyValueData(ref KeyValueData data, int quantity)
	{
		AppendToKeyValueData(ref data, GameConst.CurrencyTypes.PREMIUM_CURRENCY, quantity);
	}

	/// <summary>
	/// Adds quantity to the entry of that id, or a new entry.
	/// </summary>
	public static void AppendToKeyValueData(ref KeyValueData data, string id, int quantity)
	{
		if (data == null)
		{
			data = new KeyValueData();
		}

		foreach (KeyValue kv in data)
		{
			if (kv.key == id)
			{
				kv.value = (Quantity(kv) + quantity).ToString();
				return;
			}
		}

		KeyValue entry = new KeyValue();
		entry.key = id;
		entry.value = quantity.ToString();
		data.Add(entry);
	}

	static int Quantity(KeyValue kv)
	{
		int quantity;
		int.TryParse(kv.value, out quantity);
		return quantity;
	}

	/// <summary>
	/// Adds the currencies to the player. With capTickets, tickets stop at the player's maximum
	/// (a count already above it is kept).
	/// </summary>
	public static void GiveCurrency(KeyValueData data, bool capTickets)
	{
		if (data == null)
		{
			return;
		}

		PlayerData player = Player;
		foreach (KeyValue kv in data)
		{
			int quantity = Quantity(kv);
			switch (kv.key)
			{
			case GameConst.CurrencyTypes.TICKET:
				int tickets = player.ticketCount + quantity;
				if (capTickets && tickets > player.maxTicketCount)
				{
					tickets = Mathf.Max(player.ticketCount, player.maxTicketCount);
				}
				player.ticketCount = tickets;
				break;
			case GameConst.CurrencyTypes.CURRENCY:
				player.loot += quantity;
				break;
			case GameConst.CurrencyTypes.PREMIUM_CURRENCY:
				player.premiumCurrency += quantity;
				break;
			}
		}
	}

	/// <summary>
	/// Gives currencies as GiveCurrency does; other entries are boosts (by boost key or by the
	/// wargear the boost stands for) or gear, which goes to the inventory as owned; then saves
	/// them, and the rule counts that offered them (the map's visits), so a quit keeps both.
	/// </summary>
	public static void GiveRewards(KeyValueData data, bool capTickets)
	{
		if (data == null)
		{
			return;
		}

		GiveCurrency(data, capTickets);

		PlayerData player = Player;
		foreach (KeyValue kv in data)
		{
			if (kv.key == GameConst.CurrencyTypes.TICKET || kv.key == GameConst.CurrencyTypes.CURRENCY || kv.key == GameConst.CurrencyTypes.PREMIUM_CURRENCY)
			{
				continue;
			}

			string boostKey = null;
			foreach (KeyValuePair<string, PlayerData.Boost> boost in player.boosts)
			{
				if (boost.Key == kv.key || boost.Value.GearID == kv.key)
				{
					boostKey = boost.Key;
				}
			}

			if (boostKey == GameConst.BoostKeys.ULLR)
			{
				player.ModifyUllrs(Quantity(kv));
			}
			else if (boostKey != null)
			{
				player.boosts[boostKey].Num += Quantity(kv);
			}
			else if (RulesManager.Instance().GetByName<Wargear>(kv.key, false) != null)
			{
				if (player.inventory.Find(item => item.name == kv.key) == null)
				{
					CommonInventoryManager.ItemStatus status = new CommonInventoryManager.ItemStatus();
					status.name = kv.key;
					status.state = CommonInventoryManager.NetworkObjectState.Construction;
					status.TimeToDeliverStart = System.DateTime.Now;
					status.TimeToDeliverEnd = System.DateTime.Now;
					player.inventory.Add(status);
				}
			}
			else
			{
				Debug.LogError("GiveRewards: unknown reward " + kv.key);
			}
		}
		Singleton<GameManager>.Instance.SavedData.SavePlayerData();
		RulesEventsTracker.Instance.ExportData();
	}

	/// <summary>
	/// True when the player holds every currency the costs ask for; otherwise fails lists each one
	/// short.
	/// </summary>
	public static bool CostCheck(KeyValueData costs, out List<CostFailType> fails)
	{
		fails = new List<CostFailType>();
		if (costs == null)
		{
			return true;
		}

		PlayerData player = Player;
		foreach (KeyValue kv in costs)
		{
			int quantity = Quantity(kv);
			switch (kv.key)
			{
			case GameConst.CurrencyTypes.TICKET:
			case GameConst.GlobalChallengeItems.TICKETS:
				if (player.ticketCount < quantity)
				{
					fails.Add(CostFailType.Not_Enough_Tickets);
				}
				break;
			case GameConst.CurrencyTypes.CURRENCY:
			case GameConst.GlobalChallengeItems.CREDS:
				if (player.loot < quantity)
				{
					fails.Add(CostFailType.Not_Enough_Credits);
				}
				break;
			case GameConst.CurrencyTypes.PREMIUM_CURRENCY:
			case GameConst.GlobalChallengeItems.GOLD:
				if (player.premiumCurrency < quantity)
				{
					fails.Add(CostFailType.Not_Enough_Gold);
				}
				break;
			}
		}

		return fails.Count == 0;
	}

	public static void ApplyCosts(KeyValueData costs)
	{
		if (costs == null)
		{
			return;
		}

		PlayerData player = Player;
		foreach (KeyValue kv in costs)
		{
			int quantity = Quantity(kv);
			switch (kv.key)
			{
			case GameConst.CurrencyTypes.TICKET:
			case GameConst.GlobalChallengeItems.TICKETS:
				// Spending from a full stock starts the refill clock.
				if (player.ticketCount >= player.maxTicketCount)
				{
					player.lastTicketArrival = System.DateTime.Now;
				}
				player.ticketCount -= quantity;
				break;
			case GameConst.CurrencyTypes.CURRENCY:
			case GameConst.GlobalChallengeItems.CREDS:
				player.loot -= quantity;
				break;
			case GameConst.CurrencyTypes.PREMIUM_CURRENCY:
			case GameConst.GlobalChallengeItems.GOLD:
				player.premiumCurrency -= quantity;
				break;
			}
		}
	}

	/// <summary>
	/// Offers the top-up for the first currency short; needed is the shortfall, which picks the
	/// pack offered.
	/// </summary>
	public static void ApplyCostFailPopups(List<CostFailType> fails, int needed = 0)
	{
		if (fails == null || fails.Count == 0)
		{
			return;
		}

		switch (fails[0])
		{
		case CostFailType.Not_Enough_Credits:
			InstantBuyHelper.CreateInstantBuyPopup("notEnoughCurrency", "cred_m", needed);
			break;
		case CostFailType.Not_Enough_Gold:
			InstantBuyHelper.CreateInstantBuyPopup("notEnoughGold", "gold_m", needed);
			break;
		case CostFailType.Not_Enough_Tickets:
			InstantBuyHelper.CreateInstantBuyPopup("notEnoughTickets", "tickets_refill", needed);
			break;
		}
	}

	/// <summary>
	/// The rating shown to friends and sent to the server: the best gear rating, rounded.
	/// </summary>
	public static int DeterminePlayerRating()
	{
		return (int)System.Math.Round(Player.ReturnBestGearRating());
	}

	/// <summary>
	/// Dresses the character in exactly this gear and rebuilds its model.
	/// </summary>
	public static void EquipPlayerObject(GameObject playerObject, List<string> gear, bool combineMeshes = false)
	{
		WargearManager wargearManager = playerObject.GetComponent<WargearManager>();
		wargearManager.ClearEquipment();
		if (gear != null)
		{
			wargearManager.EquipWargear(gear);
		}
		EquipPlayerObjectFromWargearManager(playerObject, combineMeshes);
	}

	/// <summary>
	/// Rebuilds the character's model from the gear its WargearManager holds. The menus ask for
	/// one combined mesh (combineMeshes).
	/// </summary>
	public static void EquipPlayerObjectFromWargearManager(GameObject playerObject, bool combineMeshes = false)
	{
		CharacterManager characterManager = playerObject.GetComponent<CharacterManager>();
		if (characterManager != null)
		{
			characterManager.CombineMesh = combineMeshes ? CombineMeshMode.BY_TARGET_MATERIAL : CombineMeshMode.COMPOSITE_NONE;
		}

		EntityController entityController = playerObject.GetComponent<EntityController>();
		if (entityController != null)
		{
			System.Collections.Hashtable data = new System.Collections.Hashtable();
			data[EntityEventData.ENTITY_DATA_EQUIPMENT_LIST] = playerObject.GetComponent<WargearManager>().EquipmentModule.GetEquipmentList();
			entityController.OnEvent(entityController.OnEquipmentLoad, data);
		}
	}

	/// <summary>
	/// Counts the campaign tracks with at least a bronze, a silver and a gold medal: the missions
	/// of a track are won in order, so a rating of 2 is bronze and silver.
	/// </summary>
	public static void GetCompletedMedalCounts(out int bronze, out int silver, out int gold)
	{
		bronze = silver = gold = 0;
		foreach (LevelResultsStats stats in Singleton<GameManager>.Instance.SavedData.LevelResults.Values)
		{
			if (stats.ratingAchieved >= 1) bronze++;
			if (stats.ratingAchieved >= 2) silver++;
			if (stats.ratingAchieved >= 3) gold++;
		}
	}

	/// <summary>
	/// Which boosts the player may buy. Only wax has an unlock; the other boosts named here exist
	/// in neither the unlocks nor the rules, so they stay unavailable.
	/// </summary>
	public static void GetBoostUnlocks(out bool wax, out bool shamanHat, out bool tom, out bool smatter, out bool yetiFur, out bool ghillmuka)
	{
		wax = Singleton<TutorialManager>.Instance.IsUnlocked(UnlockType.Wax.ToString());
		shamanHat = tom = smatter = yetiFur = ghillmuka = false;
	}

	/// <summary>
	/// True when MAX_INVITES challenges sent to this friend are still waiting on them.
	/// </summary>
	public static bool HasReachedMaxInvites(BRADALINOnlineUser user)
	{
		if (user == null)
		{
			return false;
		}

		int invites = 0;
		foreach (ChallengeData challenge in BRADALINOnlineManager.BRADALINInstance.FriendChallenges)
		{
			if (challenge.status == SocialWrapper.ChallengeStatus.Open && challenge.otherSocialID == user.socialID)
			{
				invites++;
			}
		}
		return invites >= GameConst.FriendChallenge.MAX_INVITES;
	}

	/// <summary>
	/// Sets the session up for a campaign race given by names, as picking it on the map and the
	/// pre-race screen do: the mission's medal time is the target, the player races without a ghost.
	/// </summary>
	public static void SetupLevel(LevelEntryData entry)
	{
		SessionData session = Singleton<GameManager>.Instance.SessionData;
		Campaign campaign = RulesManager.Instance().GetByName<Campaign>(string.IsNullOrEmpty(entry.campaign) ? session.selectedCampaign : entry.campaign, true);
		Node node = campaign.nodeList.Find(n => n.name == entry.node);
		if (node == null)
		{
			Debug.LogError("SetupLevel: campaign " + campaign.name + " has no node " + entry.node);
			return;
		}
		Mission mission = node.missionList.Find(m => m.name == entry.mission);
		if (mission == null)
		{
			mission = node.missionList[0];
		}

		session.currentCampaign = campaign;
		session.currentNode = node;
		session.currentNodeID = node.id;
		session.currentMission = mission;
		session.sceneDefinitionName = mission.content;

		SessionData.RaceSetupData raceSetupData = new SessionData.RaceSetupData();
		raceSetupData.type = SessionData.RaceSetupData.RaceType.Campaign;
		raceSetupData.enableGhost = false;
		raceSetupData.targetGoal.mission = mission;
		raceSetupData.targetGoal.missionType = (GameConst.Enums.MissionTypes)Mathf.Min(node.missionList.IndexOf(mission), (int)GameConst.Enums.MissionTypes.Other);
		raceSetupData.targetGoal.goalValue = mission.value;
		session.raceSetupData = raceSetupData;
		session.raceSessionData = new SessionData.RaceSessionData();

		session.ClearCharacterData();
		session.SetCharacterData("main_player", "userCharacter");
	}
}
