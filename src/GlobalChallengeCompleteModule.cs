/*
 * Shows the results of a finished global challenge and grants its rewards. Start reads the pending
 * results from session data and builds rows for the top three and for the player. It merges the
 * player's placement and participation rewards into _cachedRewards, adds them to the persistent
 * player data and saves it, then fills the UI and clears the pending data. The claim button then
 * walks _cachedRewards one confirmation popup at a time. Each displayed popup shows and removes
 * one entry, and each close requests the next. Once the cache is empty, the campaign screen is
 * flagged to show a new challenge popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GlobalChallengeCompleteModule : ModuleContext
{
    /// <summary>
    /// One standing row: rank, user, race time, and reward item name mapped to quantity text. The
    /// fields are readonly and are set only through the public constructor.
    /// </summary>
    public class UserStandingData
    {
        public readonly int Placement;
        public readonly OnlineUser User;
        public readonly float Time;
        public readonly Dictionary<string, string> RewardData;

        private UserStandingData() { }

        public UserStandingData(int placement, OnlineUser user, float time, Dictionary<string, string> rewards)
        {
            Placement = placement;
            User = user;
            Time = time;
            RewardData = rewards;
        }
    }

    /// <summary>
    /// Maps item name to total quantity for the player. It is filled in Start, where it is also
    /// granted, then drained one entry per popup by OnPopupDisplay.
    /// </summary>
    private Dictionary<string, int> _cachedRewards;
	private static Dictionary<string, int> lo;	

    public void Update()
    {
    }

    /// <summary>
    /// Returns the first reward, in list order, whose inclusive range holds the position, or null;
    /// with ranges 1–1 and 2–5, position 3 gets the second and position 6 gets none.
    /// </summary>
    private GlobalChallengeData.GlobalChallengeReward FindRewardForPosition(GlobalChallengeData globalChallengeData, int testPosition)
    {
        for (int i = 0; i < globalChallengeData.rewards.Count; ++i)
        {
            GlobalChallengeData.GlobalChallengeReward testReward = globalChallengeData.rewards[i];
            if (testReward.startPosition <= testPosition && testReward.endPosition >= testPosition)
            {
                return testReward;
            }
        }

        return null;
    }

    void Start()
    {
        Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastRacedGlobalChallengeID = -1;
        GlobalChallengeData globalChallengeData = Singleton<GameManager>.Instance.SessionData.pendingRewardGlobalChallengeData;
        GlobalChallengeLeaderboardData[] leaderboardData = Singleton<GameManager>.Instance.SessionData.pendingRewardGlobalChallengeLeaderboardData;
        GlobalChallengeLeaderboardData playerData = Singleton<GameManager>.Instance.SessionData.pendingRewardGlobalChallengePlayerResultData;

        // Cache rewards for optional popups
        _cachedRewards = new Dictionary<string, int>();

        // Prepare standings data
        UserStandingData personalData = null;
        OnlineUser playerUser = new OnlineUser();
        playerUser.username = playerData.name;
        // A position that no reward range covers gets no placement reward.
        GlobalChallengeData.GlobalChallengeReward reward = FindRewardForPosition(globalChallengeData, playerData.position);
        // The quantity is stored as text for display; an empty dictionary leaves the prize module
        // as it is.
        var rewardData = reward != null ? new Dictionary<string, string>() { { reward.itemName, reward.itemQuantity.ToString() } } : new Dictionary<string, string>();
        personalData = new UserStandingData(playerData.position, playerUser, playerData.time, rewardData);
        // The participation reward below is added to this entry when it has the same item name as
        // the placement reward.
        if (reward != null)
        {
            _cachedRewards.Add(reward.itemName, reward.itemQuantity);
        }
        
        // Fixed at three slots; entries past the third are skipped, and empty
        // slots stay null, which hides those modules.
        UserStandingData[] standingsData = new UserStandingData[3];
        // With two leaderboard rows, slots 0 and 1 are filled and slot 2 stays null.
        for (int i = 0, count = Math.Min(leaderboardData.Length, standingsData.Length); i < count; ++i)
        {
            OnlineUser user = new OnlineUser();
            user.username = leaderboardData[i].name;
            // The rank is the row index plus one, not a value read from the row.
            reward = FindRewardForPosition(globalChallengeData, i + 1);
            rewardData = new Dictionary<string, string>() { { reward.itemName, reward.itemQuantity.ToString() } };
            standingsData[i] = new UserStandingData(i + 1, user, leaderboardData[i].time, rewardData);
        }

        int participationQuantity;
        // TryGetValue leaves 0 when the name is missing. A 50 gold placement reward plus 10 gold
        // participation becomes one entry of 60, while different item names give two entries.
        _cachedRewards.TryGetValue(globalChallengeData.participationRewardItemName, out participationQuantity);
        _cachedRewards[globalChallengeData.participationRewardItemName] = participationQuantity + globalChallengeData.participationRewardQuantity;

        // Rewards are granted here in Start; the claim popups only display what was already given.
        GiveReward(_cachedRewards);

        // The tier is fixed at 1, so the background sprite named "1" is always chosen.
        Populate(globalChallengeData.challengeName, 1, standingsData[0], standingsData[1], standingsData[2], personalData);

        // Pending global challenge data has been processed, remove it.
        Singleton<GameManager>.Instance.SessionData.pendingRewardGlobalChallengeData = null;
        Singleton<GameManager>.Instance.SessionData.pendingRewardGlobalChallengeLeaderboardData = null;
        Singleton<GameManager>.Instance.SessionData.pendingRewardGlobalChallengePlayerResultData = null;
    }

    private void GiveReward(Dictionary<string, int> rewards)
    {
        PlayerData playerData = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
        int count = rewards.Count;
        for (int i = 0; i < count; i++)
        {
            KeyValuePair<string, int> currentItem = rewards.ElementAt(i);
            Debug.Log("Awarding " + currentItem.Value + " " + currentItem.Key);
            // Names outside these cases are logged but grant nothing, though they still get a
            // popup later.
            switch (currentItem.Key)
            {
                case "gold":
                    playerData.premiumCurrency += currentItem.Value;
                    break;
                case "wax":
                    playerData.boosts["w"].Num += currentItem.Value;
                    break;
                case "creds":
                    playerData.loot += currentItem.Value;
                    break;
                case "tickets":
                    playerData.ticketCount += currentItem.Value;
                    break;
                case "ullr":
                    playerData.ModifyUllrs(currentItem.Value);
                    break;
                case "rewind":
                    playerData.boosts["rw"].Num += currentItem.Value;
                    break;
                case "flow":
                    playerData.boosts["f"].Num += currentItem.Value;
                    break;
                case "restart":
                    playerData.boosts["rs"].Num += currentItem.Value;
                    break;
                default:
                    break;
            }
        }
        // Saved once, after every entry has been applied.
        TalviNia.PersistenceManager.Instance.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + "PersistentPlayerData.dat", playerData);
        // Refreshes the player bar so it shows the new totals.
        ModuleContext.GetModule("PlayerBar", true).GetComponent<PlayerBarModule>().AutoPopulate();
    }

    public void Populate(string titleStr, int tier, UserStandingData first, UserStandingData second, UserStandingData third, UserStandingData personal)
    {
        SetChallengeTitle(titleStr);
        // The tier number becomes the background sprite name.
        SetTier(tier);
        SetupFirstPlaceModule(first);
        SetupSecondPlaceModule(second);
        SetupThirdPlaceModule(third);
        SetupPersonalStandingModule(personal);
    }

    public void SetTier(int tier)
    {
        GetSpriteController("BACKGROUND").SetSprite(tier.ToString());
    }

    public void SetChallengeTitle(string titleStr)
    {
        GameObject titleGameObject = GetElement("CHALLENGE_TITLE");
        if (titleGameObject != null)
        {
            titleGameObject.GetComponent<UILabel>().text = titleStr;
        }
    }

    public void SetupFirstPlaceModule(UserStandingData userStandingData)
    {
        SetupStandingModuleWithData(GetModuleContext("FIRST_PLACE_STANDING_MODULE"), userStandingData);
    }

    public void SetupSecondPlaceModule(UserStandingData userStandingData)
    {
        SetupStandingModuleWithData(GetModuleContext("SECOND_PLACE_STANDING_MODULE"), userStandingData);
    }

    public void SetupThirdPlaceModule(UserStandingData userStandingData)
    {
        SetupStandingModuleWithData(GetModuleContext("THIRD_PLACE_STANDING_MODULE"), userStandingData);
    }

    public void SetupPersonalStandingModule(UserStandingData userStandingData)
    {
        // Ordinal turns the placement into rank text for ${rank} in you_placed_ranked_id.
        GetElement<UILabel>("PERSONAL_STANDING_TITLE").text = TalviNia.LocManager.Instance.GetSubstitutedLocString("you_placed_ranked_id", new string[] { "${rank}" }, new string[] { Utilities.StringHelper.Ordinal(userStandingData.Placement) });
        FormatLocaliseLabel("PERSONAL_STANDING_TITLE");
        SetupStandingModuleWithData(GetModuleContext("PERSONAL_STANDING_MODULE"), userStandingData);
    }

    /// <summary>
    /// A null row, such as an empty leaderboard slot, hides and destroys that module.
    /// </summary>
    private void SetupStandingModuleWithData(ModuleContext module, UserStandingData data)
    {
        if (data == null)
        {
            // Deactivating first hides the module right away, since Object.Destroy only takes
            // effect at the end of the frame.
            module.gameObject.SetActive(false);

            UnityEngine.Object.Destroy(module.gameObject);

            return;
        }

        // Standing stuff.
        module.GetElement<UILabel>("NAME").text = data.User.username;
        data.User.GetPicture(module.GetElement<UITexture>("AVATAR"));
        string outTime = string.Empty;
        int unknownOutValue;
        int minutes, seconds;
        int millisecs = 0;
        // Only the formatted string is used; the other outputs are discarded.
        Utilities.TimeHelper.GetTimeFormat(data.Time, out unknownOutValue, out minutes, out seconds, out millisecs, out outTime, new System.Text.StringBuilder(12));
        module.GetElement<UILabel>("TIME").text = outTime;

        // Prize stuff.
        if (module.HasElement("PRIZE_TITLE"))
        {
            module.GetElement<UILabel>("PRIZE_TITLE").text = TalviNia.LocManager.Instance.GetSubstitutedLocString("ranked_prize_id", new string[] { "${rank}" }, new string[] { Utilities.StringHelper.Ordinal(data.Placement) });
            module.FormatLocaliseLabel("PRIZE_TITLE");
        }
        var prizeModule = module.GetModuleContext("PRIZE_MODULE");
        // Only the first reward entry is shown; the loop stops after one.
        foreach (var reward in data.RewardData)
        {
            prizeModule.GetSpriteController("ICON").SetSprite(reward.Key);
            prizeModule.GetElement<UILabel>("VALUE").text = reward.Value.ToString();
            break;
        }
    }

    public void ClaimRewardsButtonPressed(UnityEngine.GameObject sourceObject)
    {
        PlayNextPopup();
    }

    private void PlayNextPopup()
    {
        // PlayNextPopup is registered as the close callback below, so popups chain until
        // OnPopupDisplay has removed every entry.
        if (_cachedRewards.Count == 0)
        {
            // The new challenge flag is set only when a social network is connected and a
            // ScreenContext object with a CampaignScreenContext is found.
            if (BRADALINOnlineManager.BRADALINInstance.SocialNetworkConnected())
            {
                GameObject screenContext = GameObject.Find("ScreenContext");

                if (screenContext)
                {
                    CampaignScreenContext campaignContext = screenContext.GetComponent<CampaignScreenContext>();

                    if (campaignContext)
                    {
                        campaignContext.ShowNewChallengePopup = true;
                    }

                }
            }
            
            return;
        }

        TalviNia.PopupManager.PopupInfo info = new TalviNia.PopupManager.PopupInfo(Rules.RulesManager.instance.GetByName<Rules.Popup>("collectionConfirmation", true));
        info.PopupClosed.Add(new Action(PlayNextPopup));
        // Popup contents are filled in when the popup is displayed, not when it is requested.
        info.PopupRequested.Add(new Action(OnPopupDisplay));
        TalviNia.PopupManager.Instance.RequestPopup(info);
    }

    private void OnPopupDisplay()
    {
        string itemName = string.Empty;
        int quantity = 0;
        // Takes the first entry in enumeration order.
        foreach (var reward in _cachedRewards)
        {
            itemName = reward.Key;
            quantity = reward.Value;
            break;
        }
        ModuleContext confirmModule = ModuleContext.GetModule("CollectionConfirmation", true);
        // For example, 60 gold shows "60 " followed by the localised string for gold_id, with the
        // gold sprite as the icon.
        confirmModule.GetElement<UILabel>("REWARD_TEXT").text = quantity + " " + TalviNia.LocManager.Instance.GetLocString(itemName + "_id");
        confirmModule.GetSpriteController("REWARD_ICON").SetSprite(itemName);

        // Removing the shown entry is what lets the popup chain end.
        _cachedRewards.Remove(itemName);
    }
}
