using System.Collections.Generic;
using PelreTor.Internals;
using UnityEngine;

namespace PelreTor
{
    /// <summary>
    /// The analytics front: one engine per settings entry, and each event goes to every engine,
    /// which applies its own rules to it.
    /// </summary>
    public class Analytics
    {
        private static Analytics _instance;

        private List<AnalyticsEngine> _engines = new List<AnalyticsEngine>();

        public static Analytics Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Analytics();
                }
                return _instance;
            }
        }

        /// <value>The player reported on.</value>
        public User User { get; private set; }

        /// <value>Object kept across scenes that carries the engines' components.</value>
        public GameObject Context { get; private set; }

        /// <summary>
        /// Builds and starts the engines. A user on the blacklist gets none, so nothing about
        /// them is reported. Settings for an engine without a class here (Swrve, GameAnalytics)
        /// are skipped.
        /// </summary>
        public virtual void Initialize(User user, EngineSettings[] settings, Blacklist blacklist = null)
        {
            this.User = user;
            this.Context = new GameObject(GetType().Name);
            Object.DontDestroyOnLoad(this.Context);
            this._engines = new List<AnalyticsEngine>();

            if (blacklist != null && blacklist.Contains(user))
            {
                return;
            }

            foreach (var s in settings)
            {
                AnalyticsEngine engine = null;
                switch (s.Engine)
                {
                    case Engine.Tapstream:
                        engine = new TapstreamEngine(s);
                        break;
                    case Engine.HasOffers:
                        engine = new HasOffersEngine(s);
                        break;
                    case Engine.Localytics:
                        engine = new LocalyticsEngine(s, this.Context);
                        break;
                }
                if (engine != null)
                {
                    this._engines.Add(engine);
                    engine.Start();
                }
            }
        }

        public void SessionStart(Dictionary<string, object> payload = null)
        {
            PostEvent(AnalyticsEngine.Bucket.Session, new object[] { "Start" }, payload, null);
        }

        public void SessionEnd(Dictionary<string, object> payload = null)
        {
            PostEvent(AnalyticsEngine.Bucket.Session, new object[] { "End" }, payload, null);
        }

        public void DesignEvent(string eventName, Dictionary<string, object> payload)
        {
            PostEvent(AnalyticsEngine.Bucket.Design, new object[] { eventName }, payload, null);
        }

        /// <summary>
        /// The payload gets "currency" and "cost" in the corrected currency (an alias such as
        /// Kreds becomes USD at its rate) and "isVirtual" (1 for a virtual currency, else 0).
        /// The extra payload holds the event's attributes.
        /// </summary>
        public void PurchaseEvent(string sku, int quantity, CurrencyAmount cost, Dictionary<string, object> payload, Dictionary<string, object> extraPayload)
        {
            payload = payload ?? new Dictionary<string, object>();
            payload["currency"] = cost.GetCorrectedName();
            payload["cost"] = cost.GetCorrectedAmount();
            payload["isVirtual"] = cost.Currency.IsVirtual() ? 1 : 0;
            PostEvent(AnalyticsEngine.Bucket.Purchase, new object[] { sku, quantity }, payload, extraPayload);
        }

        public virtual List<string> GetCustomDimensions()
        {
            return null;
        }

        /// <summary>
        /// Each event is logged once, as the engines receive it.
        /// </summary>
        private void PostEvent(AnalyticsEngine.Bucket bucket, object[] hierarchy, Dictionary<string, object> payload, Dictionary<string, object> extraPayload)
        {
            payload = payload ?? new Dictionary<string, object>();
            extraPayload = extraPayload ?? new Dictionary<string, object>();
            Debug.Log(GetType().Name + ": " + bucket + " " + string.Join(".", hierarchy) + Describe(payload) + Describe(extraPayload));
            foreach (var engine in this._engines)
            {
                engine.PostEvent(bucket, hierarchy, payload, extraPayload, GetCustomDimensions());
            }
        }

        private static string Describe(Dictionary<string, object> values)
        {
            var text = string.Empty;
            foreach (var pair in values)
            {
                text += " " + pair.Key + "=" + pair.Value;
            }
            return text;
        }
    }
}
