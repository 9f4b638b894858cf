namespace PelreTor
{
    /// <summary>
    /// Represents a currency amount.
    /// </summary>
    public class CurrencyAmount
    {
        /// <value>The currency.</value>
        public readonly Currency Currency;

        /// <value>The amount.</value>
        public readonly float Amount;

        /// <summary>
        /// Constructs a new currency amount.
        /// </summary>
        /// <param name="currency">The currency.</param>
        /// <param name="amount">The amount.</param>
        public CurrencyAmount(Currency currency, float amount)
        {
            // The currency is stored without a null check. A null currency only fails later, when
            // one of the getters below is called.
            this.Currency = currency;
            this.Amount = amount;
        }

        /// <summary>
        /// Returns the corrected amount.
        /// </summary>
        /// <returns>The corrected amount.</returns>
        public float GetCorrectedAmount()
        {
            // For example, 10 Kreds at the table rate of 0.092 gives 0.92 USD. A virtual currency
            // returns its amount unchanged because its rate is 1.
            return this.Amount * this.Currency.GetConversionRate();
        }

        /// <summary>
        /// Returns the corrected name.
        /// </summary>
        /// <returns>The corrected name.</returns>
        public string GetCorrectedName()
        {
            // The corrected name pairs with GetCorrectedAmount. Report those two together, and
            // keep GetActualName for the original label.
            return this.Currency.GetCorrectedName();
        }

        /// <summary>
        /// Returns the actual name.
        /// </summary>
        /// <returns>The actual name.</returns>
        public string GetActualName()
        {
            return this.Currency.GetActualName();
        }
    }
}
