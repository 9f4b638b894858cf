using System.Collections.Generic;

namespace PelreTor
{
    /// <summary>
    /// Represents an analytic engine.
    /// </summary>
    public abstract class AnalyticsEngine
    {
        /// <summary>
        /// Buckets represent the different types of events.
        /// </summary>
        public enum Bucket
        {
            Session,
            Purchase,
            Reward,
            Design,
            Quality,
            Business,
            User,
            Screen
        }

        /// <value>The exchange rates by currency code.</value>
        protected static Dictionary<string, float> _exchangeRates = new Dictionary<string, float>();

        /// <value>The settings for this engine.</value>
        protected EngineSettings _settings;

        /// <value>Whether or not debug is enabled.</value>
        public bool Debug
        {
            get
            {
                // This throws if the engine was built with null settings.
                return this._settings.Debug;
            }
        }

        /// <value>The settings for this engine.</value>
        public EngineSettings Settings
        {
            get
            {
                return this._settings;
            }
        }

        /// <summary>
        /// Creates a new analytics engine.
        /// </summary>
        /// <param name="settings">The settings for this engine.</param>
        public AnalyticsEngine(EngineSettings settings)
        {
            this._settings = settings;

            // The USD rate of 1 is seeded only when it is missing, so a rate already set for USD
            // is kept when later engines are constructed.
            if (!_exchangeRates.ContainsKey("USD"))
            {
                _exchangeRates.Add("USD", 1f);
            }
        }

        /// <summary>
        /// Starts the engine.
        /// </summary>
        public void Start()
        {
            OnEngineStart();
        }

        /// <summary>
        /// Called when the engine is started.
        /// </summary>
        public abstract void OnEngineStart();

        /// <summary>
        /// Posts an event to the engine.
        /// </summary>
        /// <param name="bucket">The bucket associated with the event.</param>
        /// <param name="hierarchy">The event hierarchy.</param>
        /// <param name="payload">The event payload.</param>
        /// <param name="extraPayload">Any extra payload.</param>
        /// <param name="dimensions">The event dimensions.</param>
        public abstract void PostEvent(Bucket bucket, object[] hierarchy, Dictionary<string, object> payload, Dictionary<string, object> extraPayload, List<string> dimensions);

        /// <summary>
        /// Sets the exchange rate for a given currency.
        /// </summary>
        /// <param name="currencyCode">The currency code (Eg. USD).</param>
        /// <param name="exchangeRate">The exchange rate to use for the given currrency.</param>
        public static void SetExchangeRate(string currencyCode, float exchangeRate)
        {
            // This is an upsert: the last call for a code wins. A null code throws in the
            // dictionary.
            if (_exchangeRates.ContainsKey(currencyCode))
            {
               _exchangeRates[currencyCode] = exchangeRate;
            }
            else
            {
                _exchangeRates.Add(currencyCode, exchangeRate);
            }
        }

        /// <summary>
        /// Returns the exchange rate for a given currency.
        /// </summary>
        /// <param name="currencyCode">The currency code (Eg. USD).</param>
        /// <returns>The exchange rate for the given currency.</returns>
        public static float GetExchangeRate(string currencyCode)
        {
            if (_exchangeRates.ContainsKey(currencyCode))
            {
                return _exchangeRates[currencyCode];
            }
            else
            {
                // -1 marks an unknown code. Callers must check for it before multiplying, or the
                // converted values turn negative.
                return -1;
            }
        }

        /// <summary>
        /// Stringifies the given object.
        /// </summary>
        /// <param name="o">The object to stringify.</param>
        /// <returns>A string representation of the object.</returns>
        public static string Stringify(object o)
        {
            // A null argument throws here, because GetType needs an instance.
            var type = o.GetType();

            // Integers are zero-padded to at least four digits. For example, 7 gives "0007", while
            // 12345 stays "12345".
            if (type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong))
            {
                return string.Format("{0:0000}", o);
            }

            // Floats and doubles get four integer digits and two decimals. For example, 3.5 gives
            // "0003.50". The separator follows the current culture.
            if (type == typeof(double) || type == typeof(float))
            {
                return string.Format("{0:0000.00}", o);
            }

            return o.ToString();
        }
    }
}
