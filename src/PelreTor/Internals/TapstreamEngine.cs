/*
 * Starts the Tapstream SDK when the engine starts, but only when both the API key and the secret
 * key are set. Otherwise it stays inactive, and events posted to it are accepted and ignored.
 */
using System.Collections.Generic;
using DifferShopSolutions.UnityPlugins;
using Prime31;
using UnityEngine;

namespace PelreTor.Internals
{
    public class TapstreamEngine : AnalyticsEngine
    {
        public TapstreamEngine(EngineSettings settings)
            : base(settings)
        {
        }

        public override void OnEngineStart()
        {
            var key = Settings.ApiKey;
            var secret = Settings.SecretKey;

            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(secret))
                return;

            Tapstream.Create(key, secret, new Tapstream.Config());
        }

        public override void PostEvent(Bucket bucket, object[] hierarchy, Dictionary<string, object> payload, Dictionary<string, object> extraPayload, List<string> dimensions)
        {
        }
    }
}
