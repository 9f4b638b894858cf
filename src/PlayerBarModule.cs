/*
 * Keeps the player bar up to date: name, ticket count against the maximum, ticket timer, premium
 * and loot counts. Store buy buttons are shown only once the tutorial unlocks the store button.
 * Start reads ticket regeneration settings, fills the bar and subscribes to login success so the
 * bar refills after logging in; OnDestroy removes that subscription. Update runs the ticket
 * regeneration clock every frame, granting tickets for whole periods and carrying the remainder
 * forward in the saved last-arrival time.
 */
using UnityEngine;
using System;
using Tutorial;

using TalviNia;

public class PlayerBarModule : ModuleContext {
	
	/// <summary>
	/// Name shown on the name plate. UpdateNamePlate reads it, so SetName stores it first.
	/// </summary>
	private string name = string.Empty;
	
	private int maxTickets = 0;	
	/// <summary>
	/// Seconds per regeneration period and tickets granted per period. These defaults are replaced
	/// in Start.
	/// </summary>
	private int ticketRegenerationTick = 86400;
	private int ticketRegenerationCount = 10;
    private PlayerData playerData;	

	public GameObject [] buyButtons = new GameObject[]{};
	
	public void Start() {
		if(Singleton<TutorialManager>.Instance.IsUnlocked(UnlockType.StoreScreenButton.ToString() )) {
			foreach(GameObject go in buyButtons) {
				go.SetActive(true);
			}
		} else {
			foreach(GameObject go in buyButtons) {
				go.SetActive(false);
			}
		}

		var gameTuningRules = Rules.RulesManager.Instance().GetAllOfType<Rules.GameTuningData>();
		
		// Only the first GameTuningData rule is read, so at least one must exist.
		ticketRegenerationCount = gameTuningRules[0].gameplayData.ticketRegenerationCount;
		ticketRegenerationTick = gameTuningRules[0].gameplayData.ticketRegenerationTick;

        playerData = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
        maxTickets = playerData.maxTicketCount;
        AutoPopulate();
        Singleton<OnlineManager>.Instance.loginSucceededEvent += OnLoginToFacebook;
	}
	
	public void AutoPopulate() {
		string userName = (Singleton<OnlineManager>.Instance.State == SocialWrapper.OnlineState.ONLINE)
			? Singleton<OnlineManager>.Instance.User.username 
        	: LocManager.Instance.GetLocString("offline_id").ToUpper();                
		SetName(userName);
		// Assumes the online user is always an BRADALINOnlineUser; the rating is not shown, only the
		// name plate is refreshed.
		SetRating( ((BRADALINOnlineUser)Singleton<OnlineManager>.Instance.User).Rating);
        RefreshPlayerStats();
    }

    public void RefreshPlayerStats()
    {
        PlayerData p = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
        // maxTickets is refreshed before SetTicketCount so the text uses the current maximum.
        maxTickets = p.maxTicketCount;
        SetTicketCount(p.ticketCount);
        SetPremiumCount(p.premiumCurrency);
        SetLootCount(p.loot);
	}

	public void Update() {

        TimeSpan timeSinceLastTickArrival = DateTime.Now.Subtract(Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastTicketArrival);

		// The timer is given the seconds left in the current period.
		SetTicketTimer(ticketRegenerationTick - timeSinceLastTickArrival.TotalSeconds);

		// Example: with a tick of 86400 and a count of 10, 180000 elapsed seconds hold 2 whole
		// periods. That gives 20 tickets and sets the last arrival to now minus the 7200 leftover
		// seconds, keeping partial progress.
		if(timeSinceLastTickArrival.TotalSeconds > ticketRegenerationTick) 
        {                        
            var keyValueData = new Rules.KeyValueData("loot", "type");
            GameLogicFunctions.AppendTicketsToKeyValueData( ref keyValueData, ticketRegenerationCount * (int)(timeSinceLastTickArrival.TotalSeconds / ticketRegenerationTick));
            
			GameLogicFunctions.GiveCurrency(keyValueData, true);
			SetTicketCount(Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.ticketCount);
            Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastTicketArrival = DateTime.Now.Subtract(new TimeSpan(0, 0, (int)(timeSinceLastTickArrival.TotalSeconds % ticketRegenerationTick)));
        }
	}
	
	public void SetName(string name) {
		this.name = name;		
		UpdateNamePlate();
	}
	
	public void SetRating(int rating) {
		UpdateNamePlate();
	}
	
	private void UpdateNamePlate()  {
        UILabel na = GetElement<UILabel>("USER_NAME");
		na.text = name;
	}
	
	public void SetTicketCount(int ticketCount) {
        UILabel tc = GetElement<UILabel>("TICKET_COUNT");
        if (tc != null)
        {
            // For example, 7 tickets with a maximum of 10 shows 7/10.
            tc.text = ticketCount + "/" + maxTickets;
        }
	}
	
	public void SetPremiumCount(int premiumCount) {
        var e = GetElement<UILabel>("PREMIUM_COUNT");
        e.text = premiumCount.ToString();
    }
	
	public void SetLootCount(int lootCount) {
        var e = GetElement<UILabel>("LOOT_COUNT");
        e.text = lootCount.ToString();
    }

    /// <summary>
    /// These overloads pass the previous and new values to a UICounterDisplay instead of setting
    /// the label text directly.
    /// </summary>
    public void SetPremiumCount(int previousPremiumCount, int premiumCount)
    {
        UICounterDisplay e = GetUICounterDisplay ("PREMIUM_COUNT");
        e.Display (previousPremiumCount, premiumCount);
    }
	
	public void SetLootCount(int previousLootCount, int lootCount) {
        UICounterDisplay e = GetUICounterDisplay ("LOOT_COUNT");
        e.Display (previousLootCount, lootCount);
    }
	
	public void SetTicketTimer(double totalSeconds) {
        var playerData = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
        // At or above the maximum, the timer shows the localised max_id text instead of a
        // countdown.
        if (playerData.ticketCount >= maxTickets)
        {
            SetAndLocaliseLabel("TICKET_TIMER", "max_id");
        }
        else
        {
            UILabel timer = GetElement<UILabel>("TICKET_TIMER");

            int seconds, minutes, hours, days;
            Utilities.TimeHelper.GetTimeFormat(totalSeconds, out hours, out minutes, out seconds, out days);
            string t = string.Empty;

            // Only minutes and seconds are shown, with seconds padded to two digits. Two minutes
            // and 5 seconds gives 2:05, and zero of both gives 0:00.
            t += (minutes > 0 ? minutes + ":" : "0:");
            if (seconds > 0)
            {
                if (seconds > 9)
                {
                    t += seconds.ToString();
                }
                else
                {
                    t = t + "0" + seconds;
                }
            }
            else
            {
                t += "00";
            }

            timer.text = t;
        }
	}

	void OnDestroy() {
		Singleton<OnlineManager>.Instance.loginSucceededEvent -= OnLoginToFacebook;
	}
	
	private void OnLoginToFacebook(object response, int error)
	{
		AutoPopulate();
	}

	private void OnBuyTicket(GameObject button)
	{
		// The three buy handlers open instant buy popups for tickets, gold and creds, passing no
		// module.
		InstantBuyHelper.CreateInstantBuyPopup( "buyMoreTickets", "tickets_refill", 0, null );
	}

	private void OnBuyGold(GameObject button)
	{
		InstantBuyHelper.CreateInstantBuyPopup( "notEnoughGold", "gold_m", 0, null );
	}

	private void OnBuyCreds(GameObject button)
	{
		InstantBuyHelper.CreateInstantBuyPopup( "notEnoughCurrency", "cred_m", 0, null );
	}
}
