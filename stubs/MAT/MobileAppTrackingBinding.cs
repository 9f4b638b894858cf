// Stands in for the MobileAppTracking (MAT) Unity plugin: MobileAppTrackingBinding logs the session; nothing leaves the machine.
using UnityEngine;

public static class MobileAppTrackingBinding
{
	// One entry of the per-platform settings a MobileAppTrackingSettings object lists.
	public class MATSettings
	{
	}

	public static void Init(string advertiserId, string conversionKey)
	{
		Debug.Log("MAT: init for advertiser " + advertiserId);
	}

	public static void SetUserId(string userId)
	{
		Debug.Log("MAT: user " + userId);
	}

	public static void MeasureSession()
	{
		Debug.Log("MAT: session measured");
	}
}

namespace MATUnity
{
	// Only imported by the game.
	internal static class Imported
	{
	}
}
