namespace PelreTor
{
    /// <summary>
    /// Represents a currency.
    /// </summary>
    public abstract class Currency
    {
        /// <summary>
        /// Returns whether or not this is a real currency.
        /// </summary>
        /// <returns>True if this is a real currency, false otherwise.</returns>
        public virtual bool IsReal()
        {
            // Subclasses only have to implement IsVirtual. Overriding IsReal separately could make
            // the two answers disagree.
            return !IsVirtual();
        }

        /// <summary>
        /// Returns whether or not this is a virtual currency.
        /// </summary>
        /// <returns>True if this is a virtual currency, false otherwise.</returns>
        public abstract bool IsVirtual();

        /// <summary>
        /// Returns the corrected currency name. (Eg. Kreds = USD)
        /// </summary>
        /// <returns>The corrected currency name.</returns>
        public abstract string GetCorrectedName();

        /// <summary>
        /// Returns the conversation rate to USD.
        /// </summary>
        /// <returns>The conversion rate to USD.</returns>
        public abstract float GetConversionRate();

        /// <summary>
        /// Returns the actual currency name.
        /// </summary>
        /// <returns>The actual currency name.</returns>
        public abstract string GetActualName();
    }
}
