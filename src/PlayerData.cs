/*
 * Persistent per-player record holding currencies, tickets, coded boosts, gear inventory, store
 * and gear-news counters, and global challenge progress. PopulateWithDefaultData builds a new
 * player: it grants starting currency and fills the inventory from the freeGear and playerGear
 * loot tables. OnLoadPersistentData rebuilds a returning player from a string-keyed dictionary and
 * refuses any version other than PlayerDataVersion. The boost helpers change the counts under keys
 * u and w and fire screen events. ReturnBestGearRating scores the best owned piece in each
 * equipment slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rules;
using static TalviNia.PersistenceManager;
using static TalviNia.CommonInventoryManager;

public class PlayerData : IPersistentDataObject
{
	
	/// <summary>
	/// Boost count tied to a wargear name. The public constructor logs an error when no wargear by
	/// that name exists, but still builds the object.
	/// </summary>
	public class Boost
	{
		public int Num;
		public string GearID;

	    public Boost(int num, string gearID)
	    {
	        this.Num = num;
	        this.GearID = gearID;
			Wargear gear = RulesManager.Instance().GetByName<Wargear>(gearID, true);
			if (gear == null) Debug.LogError("Boost Error: corresponding wargear name doesn't exist");
	    }

	    private Boost()
	    {
	    }

	}
	
	public class GlobalChallengeData
	{
		public int currentChallengeAttempts;
		public int participationCount;
		public int participationStreak;
		public DateTime lastPlayTime;
		
		public GlobalChallengeData()
		{
		}
		
		/// <summary>
		/// Only the attempt count resets. Participation totals and the streak carry over.
		/// </summary>
		public void ResetForNextChallenge()
		{
			currentChallengeAttempts = 0;
		}
	}
	
    /// <summary>
    /// Set to PlayerDataVersion by the constructor and by PopulateWithDefaultData. Loading a
    /// different value throws.
    /// </summary>
    public float versionNumber = 1f;

    public int premiumCurrency;

    public int loot;

    public int ticketCount = 1;

    public int maxTicketCount;

    /// <summary>
    /// AddDefaultBoosts maps short codes to wargear names here. The Ullr methods index "u" and the
    /// wax methods index "w", so AddDefaultBoosts must have run before they are called.
    /// </summary>
    public Dictionary<string, Boost> boosts = new Dictionary<string, Boost>();
	
    public bool hasPurchasedSeasonOpener = false;

    public DateTime lastTicketArrival;

    public List<ItemStatus> inventory;

    public int lastViewedGearTier = 0;
	
    public string lastViewedGearNews;
	
    public int lastViewedGearCount = 0;
	
    public int numPurchases;
	
    public int numStoreVisits;

    public int freeTicketCount = 1;

    public int nextMedalGate = 10;

	public int saveNumber;

	public string localNotifications;

	/// <summary>
	/// True only after a save with the matching version was read. False when no dictionary or an
	/// unversioned one was given.
	/// </summary>
	public bool SavedDataExists;
	
	public GlobalChallengeData globalChallengeData = new GlobalChallengeData();
	
	/// <summary>
	/// Both default to -1. PopulateWithDefaultData resets only currentGlobalChallengeID.
	/// </summary>
	public int currentGlobalChallengeID = -1;
	public int lastRacedGlobalChallengeID = -1;
	public int sessionNumber;

    public PlayerData()
    {
		versionNumber = DataObjectVersions.PlayerDataVersion;
	}

    /// <summary>
    /// For each equipment slot, finds the highest TopSpeed + TurnAcceleration + JumpAcceleration
    /// total among owned gear, using only each wargear's first status and first slot, and sums
    /// those. Two items in one slot rated 3 and 5 plus one in another slot rated 4 give 9. Unknown
    /// item names are logged and skipped.
    /// </summary>
    public float ReturnBestGearRating()
	{
        Dictionary<EquipmentSlot, GearRatingHelper> bestGear = new Dictionary<EquipmentSlot, GearRatingHelper>();
        foreach(ItemStatus item in this.inventory)
        {
            Wargear equip = RulesManager.Instance().GetByName<Wargear>(item.name, true);
            if(equip == null)
            {
                Debug.LogError(item.name + " was not found as an equipment piece");
                continue;
            }
            Status status = equip.statusList[0];
            float ratingParamAdder = 0;
            foreach(Modifier mod in status.modifierList)
            {
                switch(mod.type)
                {
                    case ModifierType.TopSpeed:
                    case ModifierType.TurnAcceleration:
                    case ModifierType.JumpAcceleration:
                        ratingParamAdder += mod.value;
                        break;
                }
            }
            // Because of <=, a later item with an equal rating replaces the stored one, and a
            // zero-rated item can claim a new slot, whose rating starts at 0.
            if(!bestGear.ContainsKey(equip.slots[0]))
            {
                bestGear[equip.slots[0]] = new GearRatingHelper();
            }
            if(bestGear[equip.slots[0]].rating <= ratingParamAdder)
            {
                bestGear[equip.slots[0]].rating = ratingParamAdder;
                bestGear[equip.slots[0]].gear = equip;
            }
        
        }
        float rating = 0;
        foreach(KeyValuePair<EquipmentSlot, GearRatingHelper> bestPiece in bestGear)
        {
            rating += bestPiece.Value.rating;
        }
        return rating;
    }
    
    /// <summary>
    /// Adds each missing default boost with count 0 and leaves existing entries untouched, so
    /// calling it after loading keeps the loaded counts.
    /// </summary>
    public void AddDefaultBoosts()
    {
    	if (!boosts.ContainsKey("rw")) boosts.Add("rw", new Boost(0, "rewind_single"));
    	if (!boosts.ContainsKey("rs")) boosts.Add("rs", new Boost(0, "restart_once"));
    	if (!boosts.ContainsKey("f")) boosts.Add("f", new Boost(0, "flow_single_use"));
     	if (!boosts.ContainsKey("w")) boosts.Add("w", new Boost(0, "wax_single_race"));
   	 	if (!boosts.ContainsKey("u")) boosts.Add("u", new Boost(0, "ullr_3_summons"));
    	if (!boosts.ContainsKey("fp")) boosts.Add("fp", new Boost(0, "freeride_prime"));
    }
	
	private class GearRatingHelper
    {
        public Wargear gear;
        public float rating;
    }
    
    /// <summary>
    /// Modifying count will also increment for any unlocking it needs to do.
    /// </summary>
    public void ModifyUllrs(int count)
    {
    	
		// The first Ullr change unlocks the Ullr tutorial entry and exports tutorial state before
		// the count moves.
		if (!Singleton<Tutorial.TutorialManager>.Instance.IsUnlocked(Tutorial.UnlockType.Ullr.ToString()))
		{
			Singleton<Tutorial.TutorialManager>.Instance.Unlock(Tutorial.UnlockType.Ullr.ToString());
			Singleton<Tutorial.TutorialManager>.Instance.ExportTutorials();
		}

    	// count is added as given, so a negative value subtracts. The event fires on every call,
    	// even when count is 0.
    	boosts["u"].Num += count;
		
		if (ScreenContext.Instance != null)
		{
			ScreenContext.Instance.FireScreenEvent("ullr_count_modified", ScreenContext.Instance.gameObject);
		}
    }
    
    
    /// <summary>
    /// Modifying count will also increment for any unlocking it needs to do.
    /// </summary>
    public void SetUllrs(int count)
    {
		if (!Singleton<Tutorial.TutorialManager>.Instance.IsUnlocked(Tutorial.UnlockType.Ullr.ToString()))
		{
			Singleton<Tutorial.TutorialManager>.Instance.Unlock(Tutorial.UnlockType.Ullr.ToString());
			Singleton<Tutorial.TutorialManager>.Instance.ExportTutorials();
		}
        
        // Unlike ModifyUllrs, the screen event fires only when the stored value actually changes.
        int initialUllrValue = boosts["u"].Num;
    	boosts["u"].Num = count;
		
		if (initialUllrValue != count && ScreenContext.Instance != null)
		{
			ScreenContext.Instance.FireScreenEvent("ullr_count_modified", ScreenContext.Instance.gameObject);
		}
    }
    
    /// <summary>
    /// Unlike the Ullr methods, wax changes do not unlock any tutorial entry.
    /// </summary>
    public void ModifyWaxes(int count)
    {
        boosts["w"].Num += count;
		
		if (ScreenContext.Instance != null)
		{
			ScreenContext.Instance.FireScreenEvent("wax_count_modified", ScreenContext.Instance.gameObject);
		}
		
    }

    public void SetWaxes(int count)
    {
    	int initialWaxValue = boosts["w"].Num;
        boosts["w"].Num = count;
		
		if (initialWaxValue != count && ScreenContext.Instance != null)
		{
			ScreenContext.Instance.FireScreenEvent("wax_count_modified", ScreenContext.Instance.gameObject);
		}
    }

    /// <summary>
    /// Appends 10 tickets and zero premium and regular currency to a key-value reward, then hands
    /// it to GameLogicFunctions.GiveCurrency. AddDefaultBoosts runs before the inventory is built,
    /// and the other counters are reset to their start values.
    /// </summary>
    public void PopulateWithDefaultData()
    {
    	KeyValueData response = new KeyValueData("reward", "types");
        GameLogicFunctions.AppendTicketsToKeyValueData(ref response, 10);
        GameLogicFunctions.AppendPremiumCurrencyToKeyValueData(ref response, 0);
        GameLogicFunctions.AppendCurrencyToKeyValueData(ref response, 0);
		// feature: gear upgrade
		// There's a single resource definition with all possible game tunings in it. Get that.
		List<GameTuningData> gameTuningList = RulesManager.Instance().GetAllOfType<GameTuningData>();
		// The first GameTuningData entry is taken as the only tuning set, and its
		// initialTicketCount becomes the ticket cap.
		maxTicketCount = gameTuningList[0].gameplayData.initialTicketCount;
        
        GameLogicFunctions.GiveCurrency(response, true);
		AddDefaultBoosts();
        this.lastViewedGearTier = 0;
		this.versionNumber = DataObjectVersions.PlayerDataVersion;
        this.inventory = new List<ItemStatus>();
        this.lastTicketArrival = System.DateTime.Now;
        this.lastViewedGearNews = String.Empty;
        this.lastViewedGearCount = 0;
        this.numPurchases = 0;
        this.numStoreVisits = 0;
        this.hasPurchasedSeasonOpener = false;
        this.nextMedalGate = 10;
        // Maps item names to their status, so a name in both loot tables gets one inventory entry.
        // The playerGear pass then sets that entry to Available.
        Dictionary<string, ItemStatus> quickIndex = new Dictionary<string, ItemStatus>();
        List<string> default_gear = null;
        List<ComplexLootResult> responses = null;
        // Executes the freeGear loot table for the userCharacter object. The names it returns
        // enter the inventory in Construction state.
        RulesManager.instance.GetByName<Loot>("freeGear", true).Execute(0, RulesManager.Instance().GetByName<Rules.Object>("userCharacter", true), out default_gear, out responses);
        foreach (string name in default_gear)
        {
            ItemStatus status = null;
            if (!quickIndex.ContainsKey(name))
            {
                status = new ItemStatus();
                quickIndex.Add(name, status);
                inventory.Add(status);
            }
            status = quickIndex[name];
            status.name = name;
            status.state = NetworkObjectState.Construction;
            status.TimeToDeliverStart = System.DateTime.Now;
            status.TimeToDeliverEnd = System.DateTime.Now;
            status.uses = 0;
        }
        List<Loot> all_gear = RulesManager.Instance().GetAllOfType<Loot>();
        foreach (Loot l in all_gear)
        {
            if (l.name.Equals("playerGear"))
            {
                foreach (string name in l.rewards)
                {
                    ItemStatus status = null;
                    if (!quickIndex.ContainsKey(name))
                    {
                        status = new ItemStatus();
                        quickIndex.Add(name, status);
                        inventory.Add(status);
                    }
                    status = quickIndex[name];
                    status.name = name;
                    status.state = NetworkObjectState.Available;
                    status.TimeToDeliverStart = System.DateTime.Now;
                    status.TimeToDeliverEnd = System.DateTime.Now;
                    status.uses = 0;
                }
            }
        }
        saveNumber = 0;
        sessionNumber = 0;
        currentGlobalChallengeID = -1;
    }

    /// <summary>
    /// Expects the save shape: nested dictionaries for boosts and globalChallengeData, and an
    /// object array for inventory. A non-dictionary leaves every field as it was and marks no save.
    /// Keys read without ContainsKey (ticketCount, premiumCurrency, loot, lastTicketArrival,
    /// lastViewedGearTier, inventory, saveNumber) must be present. The other keys fall back to the
    /// current field values.
    /// </summary>
    public void OnLoadPersistentData(object data, int version)
    {
        Dictionary<string, object> dict = data as Dictionary<string, object>;
		if (dict != null)
		{
			if (dict.ContainsKey("versionNumber")) {
	            versionNumber = Convert.ToSingle(dict["versionNumber"]);
	            
	            // An exact float compare works here because the current version is the whole
	            // number 6, which converts exactly.
	            if (versionNumber != DataObjectVersions.PlayerDataVersion)
	            {
	                throw new OldVersionException(versionNumber, DataObjectVersions.PlayerDataVersion);
	            }
	            else
	            {
	            	SavedDataExists = true;
		            ticketCount = Convert.ToInt32(dict["ticketCount"]);
			    	premiumCurrency = Convert.ToInt32(dict["premiumCurrency"]);
					loot = Convert.ToInt32(dict["loot"]);
					// feature: gear upgrade
					// Won't exist in players who don't have the gear upgrade version, use default.
					if (dict.ContainsKey("maxTicketCount"))
						maxTicketCount = Convert.ToInt32(dict["maxTicketCount"]);
					else
					{
						// There's a single resource definition with all possible game tunings in it. Get that.
						List<GameTuningData> gameTuningList = RulesManager.Instance().GetAllOfType<GameTuningData>();
						maxTicketCount = gameTuningList[0].gameplayData.initialTicketCount;
					}
					if (dict.ContainsKey("boosts"))
					{
						Dictionary<string, object> boostsdict = dict["boosts"] as Dictionary<string,object>;
			            // The loaded boost table replaces the default one. Num must be boxed as
			            // int, because the cast unboxes rather than converts.
			            this.boosts = new Dictionary<string, Boost>();
			            foreach (KeyValuePair<string, object> p in boostsdict)
			            {
			                Dictionary<string, object> dp = p.Value as Dictionary<string, object>;
			                boosts.Add(p.Key, new Boost((int)dp["Num"], (string)dp["GearID"]));
			            }					
					}
					if (dict.ContainsKey("localNotifications"))
					{
						localNotifications = dict["localNotifications"] as string;
					}
					if (dict.ContainsKey("numPurchases"))
					{
						numPurchases = Convert.ToInt32(dict["numPurchases"]);
					}
					if (dict.ContainsKey("freeTicketCount"))
					{
						freeTicketCount = Convert.ToInt32(dict["freeTicketCount"]);
					}
					if (dict.ContainsKey("hasPurchasedSeasonOpener"))
					{
						if (Convert.ToBoolean(dict["hasPurchasedSeasonOpener"]))
							this.hasPurchasedSeasonOpener = true;
						else
							this.hasPurchasedSeasonOpener = false;
					}
					if (dict.ContainsKey("nextMedalGate"))
					{
						nextMedalGate = Convert.ToInt32(dict["nextMedalGate"]);
					}
					if (dict.ContainsKey("numStoreVisits"))
					{
						numStoreVisits = Convert.ToInt32(dict["numStoreVisits"]);
					}
					
					// Runs after boosts are loaded, so an older save lacking a boost key gains it
					// with count 0.
					AddDefaultBoosts();
					
		            // A failed parse leaves lastTicketArrival at DateTime.MinValue, because
		            // TryParse sets its out value to default on failure.
		            DateTime.TryParse(Convert.ToString(dict["lastTicketArrival"]), out lastTicketArrival);
					lastViewedGearTier = Convert.ToInt32(dict["lastViewedGearTier"]);
					if (dict.ContainsKey("lastViewedGearNews"))
					{
						lastViewedGearNews = dict["lastViewedGearNews"] as string;
					}
		            
		            // The inventory is rebuilt from scratch. Item times that fail to parse become
		            // DateTime.MinValue.
		            object[] inventorydict = dict["inventory"] as object[];
		            this.inventory = new List<ItemStatus>();
		            foreach (object o in inventorydict)
		            {
		                Dictionary<string,object> od = o as Dictionary<string,object>;
		                ItemStatus status = new ItemStatus();
		                status.name = Convert.ToString(od["name"]);
		                status.state = Convert.ToInt32(od["state"]);
		                DateTime time;
		                DateTime.TryParse(Convert.ToString(od["TimeToDeliverStart"]), out time);
		                status.TimeToDeliverStart = time;
		                DateTime.TryParse(Convert.ToString(od["TimeToDeliverEnd"]), out time);
		                status.TimeToDeliverEnd = time;
		                status.uses = Convert.ToInt32(od["uses"]);
		                inventory.Add(status);
		            }
		            saveNumber = Convert.ToInt32(dict["saveNumber"]);
					if (dict.ContainsKey("sessionNumber"))
					{
						sessionNumber = Convert.ToInt32(dict["sessionNumber"]);
					}
					if (dict.ContainsKey("currentGlobalChallengeID"))
		            {
		            	currentGlobalChallengeID = Convert.ToInt32(dict["currentGlobalChallengeID"]);
		            }
					if (dict.ContainsKey("lastRacedGlobalChallengeID"))
		            {
		            	lastRacedGlobalChallengeID = Convert.ToInt32(dict["lastRacedGlobalChallengeID"]);
		            }
		            if (dict.ContainsKey("lastViewedGearCount"))
					{
						lastViewedGearCount = Convert.ToInt32(dict["lastViewedGearCount"]);
					}
					if (dict.ContainsKey("globalChallengeData"))
		            {
            			// Inside globalChallengeData, the three counters must be present and
            			// lastPlayTime is optional.
            			Dictionary<string, object> globalChallengeDataDict = dict["globalChallengeData"] as Dictionary<string, object>;
            			globalChallengeData.currentChallengeAttempts = Convert.ToInt32(globalChallengeDataDict["currentChallengeAttempts"]);
            			globalChallengeData.participationCount = Convert.ToInt32(globalChallengeDataDict["participationCount"]);
            			globalChallengeData.participationStreak = Convert.ToInt32(globalChallengeDataDict["participationStreak"]);
            			if (globalChallengeDataDict.ContainsKey("lastPlayTime"))
            			{
            				DateTime.TryParse(Convert.ToString(globalChallengeDataDict["lastPlayTime"]), out globalChallengeData.lastPlayTime);
            			}
		            }
	            }
			}
			else
			{
            	// A dictionary without versionNumber counts as no save and is rejected, with -1
            	// reported as the found version.
            	SavedDataExists = false;
            	throw new OldVersionException(-1, DataObjectVersions.PlayerDataVersion);
			}
		}
		else
		{
     		SavedDataExists = false;	
		}
    }
}
