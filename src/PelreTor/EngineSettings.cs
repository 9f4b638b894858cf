namespace PelreTor
{
    /// <summary>
    /// Represents settings for a given engine.
    /// </summary>
    public class EngineSettings
    {
        /// <value>The engine.</value>
        public Engine Engine;
        /// <value>The api key.</value>
        public string ApiKey = string.Empty;
        /// <value>The game key.</value>
        public string GameKey = string.Empty;
        /// <value>The secret key.</value>
        public string SecretKey = string.Empty;
        /// <value>The current app version.</value>
        public string AppVersion = string.Empty;

        /// <value>The current api version.</value>
        public string ApiVersion = string.Empty;

        /// <value>The current push notification key.</value>
        public string PushNotificationKey = string.Empty;

        /// <value>Whether or not debug logging is enabled.</value>
        public bool Debug = false;

        /// <summary>
        /// Creates new GameAnalytics engine settings.
        /// </summary>
        /// <param name="apiKey">The api key.</param>
        /// <param name="gameKey">The game key.</param>
        /// <param name="secretKey">The secret key.</param>
        /// <param name="appVersion">The app version.</param>
        public static EngineSettings GameAnalytics(string apiKey, string gameKey, string secretKey, string appVersion)
        {
            // GameAnalytics is one of the two factories that set ApiVersion to "1". The others
            // leave it empty.
            return new EngineSettings() { Engine = Engine.GameAnalytics, ApiKey = apiKey, GameKey = gameKey, SecretKey = secretKey, AppVersion = appVersion, ApiVersion = "1" };
        }

        /// <summary>
        /// Creates new Swrve engine settings.
        /// </summary>
        /// <param name="apiKey">The api key.</param>
        /// <param name="gameKey">The game key.</param>
        /// <param name="appVersion">The app version.</param>
        public static EngineSettings Swrve(string apiKey, string gameKey, string appVersion)
        {
            // Swrve has no secret key, so SecretKey stays empty.
            return new EngineSettings() { Engine = Engine.Swrve, ApiKey = apiKey, GameKey = gameKey, AppVersion = appVersion, ApiVersion = "1" };
        }

        /// <summary>
        /// Creates new HasOffers engine settings.
        /// </summary>
        /// <param name="advertiserId">The advertiser id.</param>
        /// <param name="conversionKey">The conversion key.</param>
        /// <param name="appVersion">The app version.</param>
        public static EngineSettings HasOffers(string advertiserId, string conversionKey, string appVersion)
        {
            // The field names do not match the meaning here: ApiKey holds the conversion key and
            // GameKey holds the advertiser id. HasOffersEngine reads them back in that same
            // mapping, so both places must change together.
            return new EngineSettings() { Engine = Engine.HasOffers, ApiKey = conversionKey, GameKey = advertiserId, AppVersion = appVersion };
        }

        /// <summary>
        /// Creates new Localytics engine settings.
        /// </summary>
        /// <param name="apiKey">The api key.</param>
        /// <param name="appVersion">The app version.</param>
        /// <param name="pushNotificationKey">The push notification key.</param>
        public static EngineSettings Localytics(string apiKey, string appVersion, string pushNotificationKey)
        {
            // Localytics uses only ApiKey, AppVersion and the push key. GameKey and SecretKey stay
            // empty.
            return new EngineSettings() { Engine = Engine.Localytics, ApiKey = apiKey, AppVersion = appVersion, PushNotificationKey = pushNotificationKey };
        }

        /// <summary>
        /// Creates new Tapstream engine settings.
        /// </summary>
        /// <param name="accountName">The account name.</param>
        /// <param name="sdkSecret">The sdk secret.</param>
        /// <param name="appVersion">The app version.</param>
        public static EngineSettings TapStream(string accountName, string sdkSecret, string appVersion)
        {
            // The account name goes into ApiKey and the SDK secret into SecretKey. Any Tapstream
            // engine must read them from those fields.
            return new EngineSettings() { Engine = Engine.Tapstream, ApiKey = accountName, SecretKey = sdkSecret, AppVersion = appVersion };
        }
    }
}
