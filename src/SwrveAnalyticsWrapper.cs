/*
 * Sends every analytics call to two SwrveComponent instances on the same GameObject, each
 * configured from its own settings array. Awake takes both components. InitSwrve is called from
 * Awake or with a user ID from outside; it picks the last settings entry matching the running
 * platform and environment, applies it, and initialises each component not set to initialise on
 * start. It then schedules repeated sends for components that don't send on their own. The event
 * methods do nothing before initialisation, and on quit both sessions end and queued events are
 * sent.
 */
using System;
using System.Collections.Generic;
using Swrve;
using UnityEngine;
using P31RestKit;
using Swrve.Messaging;


#region Serialized types needed by platform settings


/// <summary>
/// One settings entry; InitSwrve uses it only when both platform and production match the running
/// build.
/// </summary>
[Serializable]
public class SwrveSettings
{
    public RuntimePlatform      platform;
    public bool                 production;
    public int                  swrveGameID;
    public string               swrveApiKey;
    public bool                 useDebugAPI;
    public SwrveAppStore        appStore = SwrveAppStore.SelectYourAppStore;
}

#endregion



[RequireComponent (typeof(SwrveComponent))]
public class SwrveAnalyticsWrapper : Singleton< SwrveAnalyticsWrapper >
{
	#region Properties
	public SwrveSettings[] platformSettings;
	public SwrveSettings[] platformSettings2;

    /// <summary>
    /// Static, so every instance shares it; only the end of InitSwrve sets it, and nothing here
    /// clears it.
    /// </summary>
    private static bool _isSwrveInitialized = false;
    public bool isSwrveInitialized
    {
        get { return _isSwrveInitialized; }
    }

	private bool _bSendSwrveQueuedEvents = false;
	public bool bSendSwrveQueuedEvents
	{
		get{return _bSendSwrveQueuedEvents;}
		// The value is ignored until Swrve is initialised, and also when the component already
		// sends queued events itself. Otherwise true schedules SwrveSendLoop every
		// SendQueuedEventsInterval seconds, with the first call after the same delay, and false
		// cancels it.
		set
		{
			if (_isSwrveInitialized && _swrvComponent.AutomaticallySendQueuedEvents == false)
			{
				_bSendSwrveQueuedEvents = value;
	            if (_bSendSwrveQueuedEvents == true)
	                InvokeRepeating("SwrveSendLoop", _swrvComponent.SendQueuedEventsInterval, _swrvComponent.SendQueuedEventsInterval);
	            else
	            {
	                if (IsInvoking("SwrveSendLoop"))
	                    CancelInvoke("SwrveSendLoop");
	            }
	        }
	    }
	}
	/// <summary>
	/// Same rules as bSendSwrveQueuedEvents, applied to the second component and SwrveSendLoop2.
	/// </summary>
	private bool _bSendSwrveQueuedEvents2 = false;
	public bool bSendSwrveQueuedEvents2
	{
		get{return _bSendSwrveQueuedEvents2;}
		set
		{
			if (_isSwrveInitialized && _swrvComponent2.AutomaticallySendQueuedEvents == false)
			{
				_bSendSwrveQueuedEvents2 = value;
				if (_bSendSwrveQueuedEvents2 == true)
					InvokeRepeating("SwrveSendLoop2", _swrvComponent2.SendQueuedEventsInterval, _swrvComponent2.SendQueuedEventsInterval);
				else
				{
					if (IsInvoking("SwrveSendLoop2"))
						CancelInvoke("SwrveSendLoop2");
				}
			}
		}
	}

    private SwrveComponent _swrvComponent;
    private SwrveComponent _swrvComponent2;

    private ICommonSwrveEventCallbacks _swrveEventCallbacks;
    public ICommonSwrveEventCallbacks SwrveEventCallbacks
    {
        get { return _swrveEventCallbacks; }
    }
	#endregion

	/// <summary>
	/// User ID from the last InitSwrve call; a later call with the same ID returns early once Swrve
	/// is initialised.
	/// </summary>
	string _userID = string.Empty;
	#region Public methods
	public void Initialize( ICommonSwrveEventCallbacks swrveEventCallbacks )
    {
        _swrveEventCallbacks = swrveEventCallbacks;
    }
	#endregion
	#region Private methods
	/// <summary>
	/// Needs at least two SwrveComponents on this object: the first found takes platformSettings,
	/// the second takes platformSettings2.
	/// </summary>
	void Awake()
	{
        SwrveComponent[] c = GetComponents<SwrveComponent>();
        _swrvComponent = c[0];
        _swrvComponent2 = c[1];

		// Each call configures both components with no user ID and non-production settings.
		if (_swrvComponent.InitialiseOnStart == true)
			InitSwrve(null, false);
		if (_swrvComponent2.InitialiseOnStart == true)
			InitSwrve(null, false);
	}

	void OnDestroy()
	{
        if (IsInvoking("SwrveSendLoop"))
			CancelInvoke("SwrveSendLoop");
		if (IsInvoking("SwrveSendLoop2"))
			CancelInvoke("SwrveSendLoop2");
	}
	/// <summary>
	/// Only after initialisation: closes both sessions and sends their pending events before the
	/// application exits.
	/// </summary>
	void OnApplicationQuit()
	{
		if (_isSwrveInitialized)
		{
			_swrvComponent.SessionEnd();
			_swrvComponent.SendQueuedEvents();
			_swrvComponent2.SessionEnd();
			_swrvComponent2.SendQueuedEvents();
		}
	}
	#endregion



	#region Public Unity hook methods


	public void InitSwrve(string userID, bool isProduction)
	{
        // Only a repeat call with the same user ID is skipped; a different ID reconfigures and
        // restarts both components.
        if( isSwrveInitialized && userID == _userID ) return;
		SwrveSettings settings = null;

		// The scan runs from the end, so the last match wins; with matching entries at index 0 and
		// 2, index 2 is used.
		for (int i = platformSettings.Length - 1; i > -1; --i)
		{
			if (platformSettings[i].platform == Application.platform && platformSettings[i].production == isProduction)
			{
				settings = platformSettings[i];
				break;
			}
		}

		// With no match, the component keeps its current GameId, ApiKey and server, and the
		// warning is not shown in the editor.
		if (settings != null)
		{
			_swrvComponent.GameId =  settings.swrveGameID;
			_swrvComponent.ApiKey = settings.swrveApiKey;
			_swrvComponent.AppStore = settings.appStore.ToArgument();
			if (settings.useDebugAPI)
				_swrvComponent.EventsServer = "http://debug.api.swrve.com";
			else
				_swrvComponent.EventsServer = "http://api.swrve.com";
		}
		else if (settings == null && Application.isEditor == false)
			Debug.LogWarning("No Swrve Settings found for the current platform & enviroment. Using Default");

		// Components flagged InitialiseOnStart are left to start themselves; only the others are
		// initialised here with this user ID, and then a session is started.
		if (_swrvComponent.InitialiseOnStart == false)
		{
			_swrvComponent.Init(_swrvComponent.GameId, _swrvComponent.ApiKey, userID, _swrvComponent.AppStore);
			_swrvComponent.SessionStart();
		}

		// Reset so that a match from the first array cannot carry over to the second component.
		settings = null;

		for (int i = platformSettings2.Length - 1; i > -1; --i)
		{
			if (platformSettings2[i].platform == Application.platform && platformSettings2[i].production == isProduction)
			{
				settings = platformSettings2[i];
				break;
			}
		}

		if (settings != null)
		{
			_swrvComponent2.GameId =  settings.swrveGameID;
			_swrvComponent2.ApiKey = settings.swrveApiKey;
			_swrvComponent2.AppStore = settings.appStore.ToArgument();
			if (settings.useDebugAPI)
				_swrvComponent2.EventsServer = "http://debug.api.swrve.com";
			else
				_swrvComponent2.EventsServer = "http://api.swrve.com";
		}
		else if (settings == null && Application.isEditor == false)
			Debug.LogWarning("No Swrve Settings found for the current platform & enviroment. Using Default");

		if (_swrvComponent2.InitialiseOnStart == false)
		{
			_swrvComponent2.Init(_swrvComponent2.GameId, _swrvComponent2.ApiKey, userID, _swrvComponent2.AppStore);
			_swrvComponent2.SessionStart();
		}
        // This flag must be set before the send properties below, because their setters ignore any
        // value while Swrve is not initialised.
        _userID = userID;
        _isSwrveInitialized = true;
		if (_swrvComponent.InitialiseOnStart == false)
			bSendSwrveQueuedEvents = true;
		if (_swrvComponent2.InitialiseOnStart == false)
			bSendSwrveQueuedEvents2 = true;
	}

    /// <summary>
    /// Called repeatedly through InvokeRepeating once bSendSwrveQueuedEvents has scheduled it.
    /// </summary>
    private void SwrveSendLoop()
    {
        if (_isSwrveInitialized)
            _swrvComponent.SendQueuedEvents();			
    }
    private void SwrveSendLoop2()
    {
        if (_isSwrveInitialized)
            _swrvComponent2.SendQueuedEvents();			
    }

    /// <summary>
    /// This and the methods below do nothing before InitSwrve; after it, they pass the same
    /// arguments to the first component and then the second.
    /// </summary>
    public void NamedEvent( string name, Dictionary<string, string> payload = null )
    {
        if(_isSwrveInitialized)
        {
            _swrvComponent.NamedEvent( name, payload );
		    _swrvComponent2.NamedEvent( name, payload );
        }
    }
		
	public void UserUpdate( Dictionary<string, string> attributes )
    {
        if(_isSwrveInitialized)
        {
            _swrvComponent.UserUpdate( attributes );
		    _swrvComponent2.UserUpdate( attributes );
        }
    }
		
	public void Purchase( string item, string currency, int cost, int quantity )
    {
        if(_isSwrveInitialized)
        {
            _swrvComponent.Purchase( item, currency, cost, quantity );
		    _swrvComponent2.Purchase( item, currency, cost, quantity );
        }
    }
		
	public void CurrencyGiven( string givenCurrency, double amount )
    {
        if(_isSwrveInitialized)
        {
            _swrvComponent.CurrencyGiven( givenCurrency, amount );
		    _swrvComponent2.CurrencyGiven( givenCurrency, amount );
        }
    }
		
	public void BuyIn( string rewardCurrency, int rewardAmount, double localCost, string localCurrency, string paymentProvider )
    {
        if(_isSwrveInitialized)
        {
            _swrvComponent.BuyIn( rewardCurrency, rewardAmount, localCost, localCurrency, paymentProvider );
		    _swrvComponent2.BuyIn( rewardCurrency, rewardAmount, localCost, localCurrency, paymentProvider );
        }
    }
	#endregion
}
