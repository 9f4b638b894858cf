/*
 * Sends analytics events to a Localytics plugin component attached to a given GameObject, and
 * reports Unity exceptions as events. The constructor adds the Android plugin component,
 * initializes it only when an API key is present, and hooks Unity's log output. PostEvent picks a
 * private poster by bucket, and each poster returns early when there is no plugin. Payload values
 * are flattened to non-empty strings before tagging. Real-money purchases are converted by an
 * exchange rate, added to a running spend total in PlayerPrefs, and reported to
 * Localytics.Instance.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace PelreTor.Internals
{
    public class LocalyticsEngine : AnalyticsEngine
    {
        private LocalyticsPlugin _localyticsPlugin;
        /// <summary>
        /// MD5 hex ids of exception message plus stack trace already reported; the list only grows,
        /// so each distinct exception is sent once per engine lifetime.
        /// </summary>
        List<string> exceptions = new List<string>();

        public LocalyticsEngine(EngineSettings settings, GameObject context)
            : base(settings)
        {
            // The Android subclass is always added; its base Awake starts the periodic upload
            // coroutine.
            _localyticsPlugin = context.AddComponent<LocalyticsPluginAndroid>();
            // With an empty key Initialize is skipped, and the Android plugin's methods then
            // return early because its initialized flag stays false.
            if (_localyticsPlugin != null && !String.IsNullOrEmpty(settings.ApiKey))
                _localyticsPlugin.Initialize(settings.ApiKey, settings.PushNotificationKey);

            // Every Unity log message now reaches HandleLog, which acts only on LogType.Exception.
            Application.RegisterLogCallback(HandleLog);
        }

        public LocalyticsPlugin LocalyticsPlugin
        {
            get { return _localyticsPlugin; }
        }

        void HandleLog(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                // Hashing message and stack trace together lets an exception thrown repeatedly,
                // for example every frame, produce a single "App Exception" event.
                var id = GetMd5Hash(logString + stackTrace);
                if (!exceptions.Contains(id))
                {
                    var props = new Dictionary<string, string>();
                    props.Add("Message", logString);
                    props.Add("Stack Trace", stackTrace);
                    // Uses the dimensions from Localytics.Instance and uploads at once instead of
                    // waiting for the coroutine.
                    _localyticsPlugin.TagEvent("App Exception", props, Localytics.Instance.GetCustomDimensions());
                    _localyticsPlugin.Upload();
                    exceptions.Add(id);
                }
            }
        }

        /// <summary>
        /// Produces 32 lowercase hex characters, two per digest byte; "x2" pads, so byte 0x0A
        /// becomes "0a" rather than "a".
        /// </summary>
        string GetMd5Hash(string input)
        {
            MD5 md5Hasher = new MD5CryptoServiceProvider();
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reward, Business and User buckets, and any bucket not listed, are accepted and dropped
        /// without tagging anything.
        /// </summary>
        public override void PostEvent(Bucket bucket, object[] hierarchy, Dictionary<string, object> payload, Dictionary<string, object> extraPayload, List<string> dimensions)
        {
            switch (bucket)
            {
                case Bucket.Session:
                    PostSessionEvent(hierarchy, payload, dimensions);
                    break;
                case Bucket.Reward:
                    break;
                case Bucket.Purchase:
                    PostPurchaseEvent(hierarchy, payload, extraPayload, dimensions);
                    break;
                case Bucket.Design:
                    PostCustomEvent(hierarchy, payload, dimensions);
                    break;
                case Bucket.Business:
                    break;
                case Bucket.User:
                    break;
                case Bucket.Screen:
                    // Screen Event
                    PostScreenEvent(hierarchy);
                    break;
            }
        }

        public override void OnEngineStart()
        {
            // empty on purpose
        }

        private void PostScreenEvent(object[] hierarchy)
        {
            if (_localyticsPlugin == null)
                return;

            // Stringify is applied to each hierarchy element and the results are joined with dots,
            // so a two-element hierarchy yields a name like "A.B".
            var strTest = string.Join(".", Array.ConvertAll(hierarchy, o => { return Stringify(o); }));
            _localyticsPlugin.TagScreen(strTest);
        }

        private void PostSessionEvent(object[] hierarchy, Dictionary<string, object> payload, List<string> dimensions)
        {
            if (_localyticsPlugin == null)
                return;

            // Exactly one element is required; "Start" opens a session and any other value is
            // treated as an end.
            if (hierarchy.Length != 1)
                throw new AnalyticsException("Valid values for session hierarchy are 'Start' and 'End'");

            var props = new Dictionary<string, string>();
            foreach (var key in payload.Keys)
            {
                // Null values and values whose ToString is empty are skipped, because the plugin
                // takes string attributes only.
                if (payload[key] != null && !string.IsNullOrEmpty(payload[key].ToString()))
                    props.Add(key, payload[key].ToString());
            }

            // On start, Open runs before "App Launch" so the event falls in the new session; on
            // end, "App Close" is tagged before Close so it lands in the session being closed.
            if (hierarchy[0].ToString() == "Start")
            {
                _localyticsPlugin.Open(dimensions);
                _localyticsPlugin.TagEvent("App Launch", props, dimensions);
                _localyticsPlugin.Upload();
            }
            else
            {
                _localyticsPlugin.TagEvent("App Close", props, dimensions);
                _localyticsPlugin.Close(dimensions);
                _localyticsPlugin.Upload();
            }
        }

        private void PostCustomEvent(object[] hierarchy, Dictionary<string, object> payload, List<string> dimensions)
        {
            if (_localyticsPlugin == null)
                return;

            var props = new Dictionary<string, string>();
            foreach (var key in payload.Keys)
            {
                if (payload[key] != null && !string.IsNullOrEmpty(payload[key].ToString()))
                    props.Add(key, payload[key].ToString());
            }

            var eventName = string.Join(".", Array.ConvertAll(hierarchy, o => { return Stringify(o); }));

            _localyticsPlugin.TagEvent(eventName, props, dimensions);
            // A Design event named exactly "Screen" that carries "Screen Name" also records a
            // screen view under that name.
            if (eventName.Equals("Screen") && props.ContainsKey("Screen Name"))
            {
                _localyticsPlugin.TagScreen(props["Screen Name"]);
            }
        }

        /// <summary>
        /// payload must hold "currency" as a string, "cost" as a boxed float and "isVirtual" as a
        /// boxed int; a missing key or another boxed type, such as a double cost, throws. Event
        /// attributes come from extraPayload.
        /// </summary>
        private void PostPurchaseEvent(object[] hierarchy, Dictionary<string, object> payload, Dictionary<string, object> extraPayload, List<string> dimensions)
        {
            if (_localyticsPlugin == null)
                return;

            var currency = (string)payload["currency"];
            var value = (float)payload["cost"];

            var props = new Dictionary<string, string>();
            foreach (var key in extraPayload.Keys)
            {
                if (extraPayload[key] != null && !string.IsNullOrEmpty(extraPayload[key].ToString()))
                    props.Add(key, extraPayload[key].ToString());
            }

            // Only non-virtual purchases are tagged; a non-zero isVirtual leaves the method with
            // nothing sent.
            if (((int)payload["isVirtual"]) == 0)
            {
                var exchangeRate = GetExchangeRate(currency);
                // A rate of zero or less is treated as unusable.
                if( exchangeRate > 0 )
                {
                    // Example: cost 4.99 at rate 0.5 gives 2.495, which is added to the stored
                    // spend and reported as (long)(249.5) = 249 hundredths.
                    value = value * exchangeRate;
                    var curSpend = PlayerPrefs.GetFloat("Localytics-UserSpend", 0);
                    curSpend = curSpend + value;
                    PlayerPrefs.SetFloat("Localytics-UserSpend", curSpend);
                    Localytics.Instance.OnUserSpendChanged();

                    // The spend increase is passed as a whole number of hundredths, with
                    // dimensions from Localytics.Instance instead of the supplied list.
                    _localyticsPlugin.TagEvent("Currency Purchase", props, Localytics.Instance.GetCustomDimensions(), (long)(value * 100f) );
                }
                else
                {
                    // The purchase is still tagged without a value, and "Error" is added only
                    // afterwards, so only "App Error" carries it. If extraPayload already had an
                    // "Error" key, Add throws.
                    _localyticsPlugin.TagEvent("Currency Purchase", props, dimensions);

                    props.Add("Error", "Invalid exchange rate for currency '" + currency + "'");
                    _localyticsPlugin.TagEvent("App Error", props, dimensions);
                }
            }
        }
    }
}
