namespace PelreTor
{
    /// <summary>
    /// Represents a virtual currency.
    /// </summary>
    public class VirtualCurrency : Currency
    {
        /// <summary>
        /// The constructor can still overwrite this with null, so the getters may return null.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// Constructs a new virtual currency.
        /// </summary>
        /// <param name="name">The virtual currency name.</param>
        public VirtualCurrency(string name)
        {
            this._name = name;
        }

        /// <summary>
        /// Returns whether or not this is a virtual currency.
        /// </summary>
        /// <returns>True if this is a virtual currency, false otherwise.</returns>
        public override bool IsVirtual()
        {
            // Because this returns true, the base IsReal reports false for every virtual currency.
            return true;
        }

        /// <summary>
        /// Returns the corrected currency name.
        /// </summary>
        /// <returns>The corrected currency name.</returns>
        public override string GetCorrectedName()
        {
            // Virtual currencies have no real equivalent, so the corrected name and the actual
            // name are the same value.
            return this._name;
        }

        /// <summary>
        /// Returns the actual currency name.
        /// </summary>
        /// <returns>The actual currency name.</returns>
        public override string GetActualName()
        {
            return this._name;
        }

        /// <summary>
        /// Returns the conversation rate to USD.
        /// </summary>
        /// <returns>The conversion rate to USD.</returns>
        public override float GetConversionRate()
        {
            // The rate is fixed at 1, so corrected amounts equal the raw in-game amounts and are
            // not dollar values. Callers comparing these with real purchases must check IsVirtual
            // first.
            return 1f;
        }
    }
}
