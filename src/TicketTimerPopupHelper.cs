using System;
using System.Collections.Generic;
using Rules;
using UnityEngine;

public class TicketTimerPopupHelper : MonoBehaviour {

    public UILabel m_timerLabel;

    private int maxTickets;
    /// <summary>
    /// Until Start runs, the large default keeps the countdown from going negative.
    /// </summary>
    private int ticketRegenerationTick = int.MaxValue;

    public void Start() {
        // Get the most up-to-date ticket regeneration tick s.t. the user can see
        // how much time is left before the next ticket arrives.  This helps players
        // who are sitting on a results screen trying to figure out how much longer
        // until they can play again.
        List<GameTuningData> gameTuningData = RulesManager.Instance().GetAllOfType<GameTuningData>();
        // Only the first GameTuningData entry is read; an empty list throws here.
        ticketRegenerationTick = gameTuningData[0].gameplayData.ticketRegenerationTick;

        maxTickets = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.maxTicketCount;
    }

    void Update() {
        TimeSpan timeSinceLastTicketArrival =  
            DateTime.Now.Subtract(Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastTicketArrival);
        // Example: with a 600 second tick and 130 seconds since the last ticket, 470 seconds
        // remain and the label shows 7:50.
        double timeLeftSeconds = ticketRegenerationTick - timeSinceLastTicketArrival.TotalSeconds;

        PlayerData pd = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
        // With tickets already at the maximum, the label is cleared.
        if(pd.ticketCount < maxTickets) {
            int hours, mins, secs, ms;
            Utilities.TimeHelper.GetTimeFormat((double)timeLeftSeconds, out hours, out mins, out secs, out ms);
            string timerString = string.Empty;
            // Only minutes and seconds are shown, so any hour part is dropped from the label.
            timerString += mins > 0 ? (mins + ":") : ("0:");
            if(secs > 0) {
                if(secs > 9) {
                    timerString += secs.ToString();
                }
                else {
                    timerString += ("0" + secs);
                }
            }
            else {
                timerString += "00";
            }

            m_timerLabel.text = timerString;
        }
        else {
            m_timerLabel.text = string.Empty;
        }
    }
}
