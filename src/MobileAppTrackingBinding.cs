#if UNITY_IPHONE || UNITY_ANDROID
using MATUnity;
#else
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using TalviNia;

public class MobileAppTrackingBinding
{
	
	
	#region helper_classes
	[Serializable]
	public class MATSettings
	{
		public RuntimePlatform platform;
		public bool production;
		public string advertiserID;
		public string conversionKey;
	}
	#endregion
	#region external_c_call
	
	// Called once to initialize components.
	[DllImport("mobileapptracker")]
	private static extern void initNativeCode(string advertiserId, string conversionKey);
	
	[DllImport("mobileapptracker")]
	private static extern void setUserId(string userId);

	[DllImport("mobileapptracker")]
	private static extern void setDebugMode(bool enable);

	[DllImport("mobileapptracker")]
	private static extern void setAllowDuplicateRequests(bool allowDups);

	[DllImport("mobileapptracker")]
	private static extern void trackInstall();

	[DllImport("mobileapptracker")]
	private static extern void trackUpdate();

	[DllImport("mobileapptracker")]
	private static extern void trackAction(string action, bool isId, double revenue, string currencyCode);

	#endregion
	#region local_vars
	
	private static bool mIsInitialized = false;// bool for checking if MAT lib is initialized
	
	#endregion
	#region initialization_code
	public static void Init(MATSettings matSettings) // Initializes native code as well as other data required for data collection. Optional
	{
		if(matSettings != null)
		{
			initNativeCode(matSettings.advertiserID, matSettings.conversionKey);
			
			mIsInitialized = true;
		}
	}
	
	public static void Init(MATSettings[] matSettings)
	{
		bool isProd = false;
		#if PRODUCTION_SETUP
	isProd = true;
	#endif
		
		MATSettings settings = null;
		
		for(int i = matSettings.Length - 1; i > -1; --i)
		{
			if(matSettings[i].platform == Application.platform && matSettings[i].production == isProd)
			{
				settings = matSettings[i];
				break;
			}
		}
		
		Init(settings);
	}
	
	// Sets debug mode if needed. Optional
	public static void SetDebugMode(bool on)
	{
		if ( mIsInitialized )
		{	
			
			MobileAppTrackingBinding.setDebugMode(on);
			
			MobileAppTrackingBinding.setAllowDuplicateRequests(on);
		}
	}
	#endregion
	#region tracking_code
	
	// to set advertising tracking id
	public static void TrackUser(string userID, bool existingUser)
	{
		if ( mIsInitialized )
		{
			MobileAppTrackingBinding.setUserId(userID);	
			
			if(existingUser )
				trackUpdate();
			else
				trackInstall();
		}
	}
	
	public static void TrackAction(string actionID)
	{
		if ( mIsInitialized ) //mat only logs revenue if you specify it, which doesn't work on Android at least. (so, pass false and 0) 
		{
			trackAction(actionID, false, 0.0000, "USD");
		}
	}
	
	public static void TrackPurchase(StoreManager.StoreProduct sp)
	{
		if (mIsInitialized)
		{
			trackAction("Purchase", false, sp.cost, sp.currencyCode);
		}
	}
	#endregion
}
#endif
