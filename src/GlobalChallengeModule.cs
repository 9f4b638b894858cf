/*
 * Shows the current global challenge card: title, art, prize, participation bonus and a countdown
 * to its end. Awake caches two localised strings, the GameManager and any CampaignScreenContext.
 * AttemptAutoPopulate fills the card from session data and runs on enable when
 * attemptAutoPopulateOnEnable is set. Update counts down once finalTimeStamp is set, picks up an
 * end time that reaches session data later, and toggles the close button from the campaign screen.
 */
using System;

using Tutorial;

public class GlobalChallengeModule : ModuleContext
{
    public bool attemptAutoPopulateOnEnable;
    /// <summary>
    /// Null until an end time is known; while it is null the countdown label keeps its placeholder.
    /// </summary>
    private DateTime? finalTimeStamp;
    private string TIME_EXPIRED_TEXT;
    private string ENDS_IN_TEXT;
    private GameManager gameManagerReference;
    private CampaignScreenContext campaignScreen;

    public override void Awake()
    {
        base.Awake();
        TIME_EXPIRED_TEXT = TalviNia.LocManager.Instance.GetLocString("time_expired_id");
        ENDS_IN_TEXT = TalviNia.LocManager.Instance.GetLocString("ends_in_id");

        SetTimeRemainingLabel("--:--:--");

        gameManagerReference = Singleton<GameManager>.Instance;

        // Can be null when the scene has no CampaignScreenContext; Update checks for that before
        // use.
        campaignScreen = FindObjectOfType(typeof(CampaignScreenContext)) as CampaignScreenContext;
    }

    public void OnEnable()
    {
        if (attemptAutoPopulateOnEnable)
        {
            AttemptAutoPopulate();
        }
    }

    public void AttemptAutoPopulate()
    {
        GlobalChallengeData globalChallengeData = gameManagerReference.SessionData.globalChallengeData;
        if (globalChallengeData == null)
        {
            // Without challenge data the card keeps whatever it showed before, such as the
            // placeholder time.
            return;
        }

        SetTitleText(globalChallengeData.challengeName);
        SetNewFlag(false);
        SpriteController sprites = null;

        sprites = GetSpriteController("BACKGROUND");
        if (sprites.GetSpriteCount() > 0)
        {
            // The challenge ID picks the art by modulo, so ID 7 with 3 sprites gives index 1. The
            // count check keeps a controller with no sprites from a division by zero.
            sprites.SetSprite(globalChallengeData.challengeID % sprites.GetSpriteCount());
        }

        sprites = GetSpriteController("FOREGROUND");
        if (sprites.GetSpriteCount() > 0)
        {
            sprites.SetSprite(globalChallengeData.challengeID % sprites.GetSpriteCount());
        }

        if (globalChallengeData.rewards.Count == 0)
        {
            HidePrizeModule();
        }
        else
        {
            // Only the first entry of the rewards list is shown as the prize.
            SetPrizeModule(globalChallengeData.rewards[0].itemName, globalChallengeData.rewards[0].itemQuantity);
        }

        if (string.IsNullOrEmpty(globalChallengeData.participationRewardItemName))
        {
            HideBonusModule();
        }
        else
        {
            SetBonusModule(globalChallengeData.participationRewardItemName, globalChallengeData.participationRewardQuantity, "racers_get_item_for_challenge_id");
        }

        if (gameManagerReference.SessionData.globalChallengeEndTime != null)
        {
           // When the end time is still unknown here, Update keeps checking for it each frame.
           AutoUpdateTime(gameManagerReference.SessionData.globalChallengeEndTime.Value);
        }
    }

    public void Update()
    {
        if (finalTimeStamp != null)
        {
            // Measured against DateTime.UtcNow, so the end time is expected in UTC.
            UpdateTimeRemainingLabel((finalTimeStamp.Value - DateTime.UtcNow).TotalSeconds);
        }
        else if (gameManagerReference.SessionData.globalChallengeEndTime != null)
        {
            AutoUpdateTime(gameManagerReference.SessionData.globalChallengeEndTime.Value);
        }

        if (campaignScreen != null)
        {
            // The close button is hidden while campaignScreen.SocialLoginInvoked is true.
            SetElementActive("CLOSE_BUTTON", !campaignScreen.SocialLoginInvoked);
        }
    }

    public void LocalizeTitle(string locID)
    {
        LocaliseLabel label = GetLocaliseLabel("TITLE");
        label.DoLocaliseLabel(locID);
        label.localiseOnStart = false;
    }

    public void SetTitleText(string text)
    {
        GetElement<UILabel>("TITLE").text = text;
        FormatLocaliseLabel("TITLE");
        GetLocaliseLabel("TITLE").localiseOnStart = false;
    }

    public void SetTier(int tier)
    {
        // The tier number is used directly as the sprite index for both layers.
        SetBackground(tier);
        SetForeground(tier);
    }

    public void AutoUpdateTime(DateTime timeStamp)
    {
        finalTimeStamp = timeStamp; 
    }

    public void DisableUpdateTime()
    {
        finalTimeStamp = null;
    }

    private void UpdateTimeRemainingLabel(double totalSeconds)
    {
        string outTime = TIME_EXPIRED_TEXT;
        // Zero or negative time left shows the expired text instead of numbers.
        if (totalSeconds > 0)
        {
            int unknownOutValue;
            int minutes, seconds;
            int millisecs = 0;
            Utilities.TimeHelper.GetTimeFormat(totalSeconds, out unknownOutValue, out minutes, out seconds, out millisecs);

            outTime = string.Empty;
            // Each field goes through PadIntegerInString with width 2, and the three fields are
            // joined with colons.
            outTime += Utilities.StringHelper.PadIntegerInString(unknownOutValue.ToString(), 2);
            outTime += ":";
            outTime += Utilities.StringHelper.PadIntegerInString(minutes.ToString(), 2);
            outTime += ":";
            outTime += Utilities.StringHelper.PadIntegerInString(seconds.ToString(), 2);
        }

        SetTimeRemainingLabel(outTime);
    }

    private void SetTimeRemainingLabel(string text)
    {
        // The expired text also gets the ENDS_IN_TEXT prefix.
        GetElement<UILabel>("TIME_REMAINING").text = ENDS_IN_TEXT + ": " + text;
    }

    public void SetNewFlag(bool isNew)
    {
        SetElementActive("NEW_ALERT", isNew);
    }

    public void SetPrizeModule(string iconName, int value)
    {
        ModuleContext prizeModule = GetModuleContext("PRIZE_MODULE");
        prizeModule.GetElement<UILabel>("VALUE").text = value.ToString();
        prizeModule.GetSpriteController("ICON").SetSprite(iconName);
    }

    public void HidePrizeModule()
    {
        ModuleContext prizeModule = GetModuleContext("PRIZE_MODULE");
        // Only the value and icon are hidden; the prize module itself stays active.
        prizeModule.SetElementActive("VALUE", false);
        prizeModule.SetElementActive("ICON", false);
    }

    public void SetBackground(string spriteName)
    {
        SpriteController controller = GetSpriteController("BACKGROUND");
        controller.SetSprite(spriteName);
    }

    public void SetBackground(int spriteID)
    {
        SpriteController controller = GetSpriteController("BACKGROUND");
        controller.SetSprite(spriteID);
    }

    public void SetForeground(string spriteName)
    {
        SpriteController controller = GetSpriteController("FOREGROUND");
        controller.SetSprite(spriteName);
    }

    public void SetForeground(int spriteID)
    {
        SpriteController controller = GetSpriteController("FOREGROUND");
        controller.SetSprite(spriteID);
    }

    public void HideBonusModule()
    {
        ModuleContext bonusModule = GetModuleContext("BONUS");
        bonusModule.SetElementActive("ICON", false);
        bonusModule.SetElementActive("DESCRIPTION", false);
    }

    public void SetBonusModule(string iconName, int quantity, string descriptionLocID)
    {
        ModuleContext bonusModule = GetModuleContext("BONUS");
        bonusModule.GetSpriteController("ICON").SetSprite(iconName);
        bonusModule.SetAndLocaliseLabel("DESCRIPTION", descriptionLocID);
        bonusModule.GetLocaliseLabel("DESCRIPTION").localiseOnStart = false;
        // The item name comes from iconName plus _id, so the icon name doubles as the item's key.
        bonusModule.GetElement<UILabel>("DESCRIPTION").text = TalviNia.LocManager.Instance.GetSubstitutedLocString(descriptionLocID, new string[] { "${quantity}", "${itemName}" }, new string[] { quantity.ToString(), TalviNia.LocManager.Instance.GetLocString(iconName + "_id") });
    }

    public void RaceButtonPressed(UnityEngine.GameObject sourceObject)
    {
        TutorialManager.TrySendEvent("global_challenge_race");

        // The tutorial event goes out before the scene transition starts.
        gameManagerReference.TransitionScene("global_pre_race_screen", false);
    }

    public void CloseButtonPressed(UnityEngine.GameObject sourceObject)
    {
        // This only sends the tutorial event; nothing here closes or hides the card.
        TutorialManager.TrySendEvent("global_challenge_dismissed");
    }

}
