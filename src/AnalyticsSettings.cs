using PelreTor;

public class AnalyticsSettings
{
    #region Localytics

    /// <summary>
    /// Localytics Api Key for the EU data center. Used to enable Localytics.
    /// </summary>
    public static string LocalyticsApiKey
    {
        // Placeholder values. The real keys must be put in before analytics will report.
        get
        {
            return "YOUR_LOCALYTICS_API_KEY"; //EU Datacenter
        }
    }

    /// <summary>
    /// Sent device push notifications.
    /// </summary>
    public static string PushNotificationKey
    {
        get { return "YOUR_PUSH_SENDER_ID"; }
    }

    #endregion

    #region Tapstream

    /// <summary>
    /// The account name is primarily used to route analytics requests. http://reference.tapstream.com/otp-howitworks.html
    /// </summary>
    public static string TapstreamAccountName
    {
        get { return "YOUR_TAPSTREAM_ACCOUNT"; }
    }

    /// <summary>
    /// The SDK Secret token. Requires authentication at Tapstream to access and change. Used to encrypt the analytics request. http://reference.tapstream.com/otp-howitworks.html
    /// </summary>
    public static string TapstreamSdkSecret
    {
        get { return "YOUR_TAPSTREAM_SDK_SECRET"; }
    }

    #endregion


    #region Builders

    /// <summary>
    /// Creates a Localytics Engine
    /// </summary>
    public static EngineSettings MakeLocalyticsEngine()
    {
        // The "1" passed to both builders is given as-is to EngineSettings.
        return EngineSettings.Localytics(LocalyticsApiKey, "1", PushNotificationKey);
    }

    /// <summary>
    /// Creates a Tapstream Engine
    /// </summary>
    public static EngineSettings MakeTapstreamEngine()
    {
        return EngineSettings.TapStream(TapstreamAccountName, TapstreamSdkSecret, "1");
    }

    #endregion
}
