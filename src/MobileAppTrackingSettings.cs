/*
 * Stores the tracking settings for each platform and environment as an array editable in the
 * inspector.
 */
using UnityEngine;

public class MobileAppTrackingSettings : MonoBehaviour
{
	#region Properties
	public MobileAppTrackingBinding.MATSettings[] settings;
	#endregion
}
