/*
 * Handles Swrve callbacks. Session start does nothing. A Facebook login sends Facebook.FirstLogin,
 * with campaign progress and the loaded scene name, only the first time on this device; a
 * PlayerPrefs key records that it was sent.
 */
using System.Collections.Generic;
using UnityEngine;



public class SwrveEventsCallbacks : ICommonSwrveEventCallbacks
{

    #region ICommonSwrveEventCallbacks interface implementation
    public void OnSessionStart()
    {
    }

    public void OnFacebookLoggedIn()
    {
        SessionData sessionData =  Singleton<GameManager>.Instance.SessionData;

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("campaignLevel", Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress.ToString());
        parameters.Add("currentScene", Application.loadedLevelName);

        // The key is written and saved right after the event, so every later login skips it.
        if(!PlayerPrefs.HasKey( "hasLoggedIntoFacebookPreviously" ))
        {
            //Log First Login Event
            Singleton<SwrveAnalyticsWrapper>.Instance.NamedEvent("Facebook.FirstLogin", parameters);

            PlayerPrefs.SetInt( "hasLoggedIntoFacebookPreviously", 1 );
            PlayerPrefs.Save();
        }
    }
    #endregion
}
