/*
 * Extension methods on the analytics singleton record session start and end and real-money
 * purchases, each sending a dictionary of attributes with the event. AppLaunch and AppClose do
 * nothing until the analytics system reports it is initialized. Once initialized, AppLaunch also
 * asks the Android package manager which installer delivered the app and sends an error event when
 * the answer is not the expected store package. CurrencyPurchase bumps a purchase counter kept on
 * the analytics user and sends that count with the purchase.
 */
using System.Collections.Generic;
using Rules;
using UnityEngine;
using GameConst;
using Utilities;
using PelreTor;
using GameplayEvent = PelreTor.GameplayEvent;

/// <summary>
/// Room for Freeride specific extensions to the common analytics API
/// </summary>
public static class BRADALINAnalytics
{
    #region Event Callbacks
    public static void AppLaunch(this PelreTor.Localytics analytics, bool resumedFromBackground = false)
    {
        // Before initialization a launch or resume is dropped: no session is started and the
        // installer check is skipped too.
        if (!PelreTor.Localytics.Initialized)
        {
            return;
        }

        var info = new Dictionary<string, object>();

        analytics.SessionStart(info);

        // App Store sanity check
        CheckInstaller(PelreTor.Localytics.Instance);
    }

    public static void AppClose(this PelreTor.Localytics analytics)
    {
        if (!PelreTor.Localytics.Initialized)
        {
            return;
        }

        var info = new Dictionary<string, object>();
        analytics.SessionEnd(info);
    }

    public static void CurrencyPurchase(this PelreTor.Localytics analytics, string sku, float cost)
    {
        // The counter goes up before the attributes are built, so the first purchase is reported
        // as number 1, and the same value appears in the log line below.
        PelreTor.Localytics.Instance.User.PurchaseCount++;
        var customAttributes = new Dictionary<string, object>
        {
            { "sku", sku },
            { "cost", cost.ToString() },
            { "Real Money Purchase Number", PelreTor.Localytics.Instance.User.PurchaseCount }  // Important metric
        };

        // Quantity is always 1 and the amount is always in US dollars; the cost also goes into the
        // attributes as a string.
        analytics.PurchaseEvent(sku, 1, new CurrencyAmount(new RealCurrency("USD"), cost), null, customAttributes);
        Debug.LogError("LOCALYTICS - Currency Purchase - " + sku + " - " + cost + " - " + PelreTor.Localytics.Instance.User.PurchaseCount);
    }
    #endregion

    private static void CheckInstaller(this PelreTor.Localytics analytics)
    {
        // Android checks the signing certificate to ensure the player installed the correct package CN
        // so we are really checking to see if this is from a third-party market. See also :
        // (1) http://developer.android.com/reference/android/content/pm/PackageManager.html#getInstallerPackageName(java.lang.String)
        // (2) http://developer.android.com/reference/android/content/pm/Signature.html

        var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject applicationContext = activity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaObject packageManager = applicationContext.Call<AndroidJavaObject>("getPackageManager");
        // The Android API gives null when no installer is recorded for the package.
        string installerPackage = packageManager.Call<string>("getInstallerPackageName", "com.unity.freeride");

        // Any installer other than the expected store package, null included, produces an error
        // event; a null name is turned into the text null so the message still shows the cause.
        if ((installerPackage == null) || (installerPackage != "com.android.vending"))
        {
            var data = new Dictionary<string, object>();

            if (installerPackage == null)
            {
                installerPackage = "null";
            }
            
            data.Add("Error", "App installed from invalid app store!  Installer Package Name = '" + installerPackage + "'");
            
            analytics.DesignEvent("App Error", data);
        }
    }
}
