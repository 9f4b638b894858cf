// Stands in for the Chartboost Unity plugin: no ad is ever shown.
using UnityEngine;

public static class Chartboost
{
	public static void init(string appId, string appSignature, string iOSAppId, string iOSAppSignature, bool shouldRequestInterstitialsInFirstSession)
	{
	}

	public static void cacheInterstitial(string location)
	{
	}

	public static void showInterstitial(string location)
	{
		Debug.Log("Chartboost: no interstitial for " + location);
	}
}
