using System.Collections.Generic;

namespace PelreTor
{
    /// <summary>
    /// Represents a wrapper around HasOffers API.
    /// </summary>
    public class HasOffersEngine : AnalyticsEngine
    {
        /// <summary>
        /// Creates a new HasOffers engine instance.
        /// </summary>
        /// <param name="settings">The settings for this engine.</param>
        public HasOffersEngine(EngineSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Called when the engine is started.
        /// </summary>
        public override void OnEngineStart()
        {
            // Analytics.Instance and its User must already be set before Start is called, or
            // user.Id throws.
            var user = Analytics.Instance.User;
            var apiKey = Settings.ApiKey;
            var gameKey = Settings.GameKey;

            // Tracking is skipped silently when either key is missing, so a misconfigured engine
            // produces no session and no error.
            if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(gameKey))
            {
                return;
            }

            // The advertiser id and the conversion key come from the field mapping used in
            // EngineSettings.HasOffers. The user id is set before MeasureSession so that the
            // session is attributed to this user.
            MobileAppTrackingBinding.Init(gameKey, apiKey);
            MobileAppTrackingBinding.SetUserId(user.Id);
            MobileAppTrackingBinding.MeasureSession();
        }

        /// <summary>
        /// Posts an event to the engine.
        /// </summary>
        /// <param name="bucket">The bucket associated with the event.</param>
        /// <param name="hierarchy">The event hierarchy.</param>
        /// <param name="payload">The event payload.</param>
        /// <param name="extraPayload">Any extra payload.</param>
        /// <param name="dimensions">The event dimensions.</param>
        public override void PostEvent(Bucket bucket, object[] hierarchy, Dictionary<string, object> payload, Dictionary<string, object> extraPayload, List<string> dimensions)
        {
        }
    }
}
