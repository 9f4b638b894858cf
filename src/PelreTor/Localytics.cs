using System.Collections.Generic;
using UnityEngine;

namespace PelreTor
{
    /// <summary>
    /// Analytics sent through Localytics, beside the main instance, with the player's spending
    /// as custom dimensions.
    /// </summary>
    public class Localytics : Analytics
    {
        private static Localytics _instance;

        private List<string> _customDimensions;

        public static new Localytics Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Localytics();
                }
                return _instance;
            }
        }

        /// <value>Whether Initialize has run; events are not posted before.</value>
        public static bool Initialized { get; private set; }

        public override void Initialize(User user, EngineSettings[] settings, Blacklist blacklist = null)
        {
            base.Initialize(user, settings, blacklist);
            OnUserSpendChanged();
            Initialized = true;
        }

        public override List<string> GetCustomDimensions()
        {
            return this._customDimensions;
        }

        /// <summary>
        /// Dimension 0 is the number of real-money purchases, dimension 1 the USD spent in all
        /// (kept in PlayerPrefs by the engine).
        /// </summary>
        public void OnUserSpendChanged()
        {
            this._customDimensions = new List<string> { this.User.PurchaseCount.ToString(), PlayerPrefs.GetFloat("Localytics-UserSpend", 0).ToString("0.00") };
        }
    }
}
