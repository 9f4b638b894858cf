/*
 * Turns a currency name, alias or numeric ISO code into an immutable real currency that holds a
 * letter code, a number, a display name and a rate for converting amounts to USD. Both
 * constructors scan one static lookup table and take the first matching row. They pass that row to
 * a shared helper, which fills the readonly fields or, when nothing matched, falls back to a fixed
 * error currency. The static currency instances depend on the table already being built, and the
 * declaration order ensures it. Static helpers map a numeric code back to a letter code and pull a
 * number out of a price string.
 */
namespace PelreTor
{
    /// <summary>
    /// Represents a real currency.
    /// </summary>
    public class RealCurrency : Currency
    {
        /// <summary>
        /// Name reported by GetActualName: the string the caller passed for name-based construction
        /// (so an alias such as "Kreds" is kept), the table's letter code for number-based
        /// construction, or "ERR" when no row matched.
        /// </summary>
        private readonly string _name;
        /// <summary>
        /// Letter code of the matched row, reported by GetCorrectedName; the alias rows carry "USD"
        /// here, so Kreds, Playcredits and Test all report USD.
        /// </summary>
        private readonly string _isoCode;
        /// <summary>
        /// Numeric code of the matched row; 840 for every alias row and for the error fallback.
        /// </summary>
        private readonly int _isoNumber;
        /// <summary>
        /// Multiplier to USD, read by CurrencyAmount.GetCorrectedAmount. It is 1 for plain table
        /// rows, the row's own rate for aliases and 0.01 for the fallback. Example: 50 Kreds gives
        /// 50 * 0.092 = 4.6.
        /// </summary>
        private readonly float _conversionRate;

        /// <summary>
        /// Constructs a new real currency.
        /// </summary>
        /// <param name="name">The currency name to build from.</param>
        public RealCurrency(string name)
        {
            // Stays null when name is null or matches no row, which makes SetRealCurrency apply
            // the error fallback.
            CurrencyISOCode code = null;
            if (name != null)
            {
                for (var i = 0; i < RealCurrency.isoCodes.Length; i++)
                {
                    var isoCode = RealCurrency.isoCodes[i];
                    // Compares against both the letter code and the alias with ordinal,
                    // case-sensitive Equals, so "usd" matches nothing. The plain "USD" row comes
                    // before the alias rows, so passing "USD" yields rate 1, while "Kreds" reaches
                    // its own alias row.
                    if (isoCode.name.Equals(name) || isoCode.alias.Equals(name))
                    {
                        code = isoCode;
                        // Stopping at the first hit means earlier rows shadow any later row with
                        // the same name.
                        break;
                    }
                }
            }

            // Readonly fields may be passed by ref only inside a constructor, which is why the
            // helper receives them this way.
            SetRealCurrency(name, code, ref this._name, ref this._isoCode, ref this._isoNumber, ref this._conversionRate);
        }

        /// <summary>
        /// Constructs a new real currency.
        /// </summary>
        /// <param name="isoNumber">The currency iso number to build from.</param>
        public RealCurrency(int isoNumber)
        {
            // Stays null when no row carries isoNumber, which triggers the error fallback.
            CurrencyISOCode code = null;

            for (var i = 0; i < RealCurrency.isoCodes.Length; i++)
            {
                var isoCode = RealCurrency.isoCodes[i];
                // The first row with this number wins. For 840 that is the plain USD row, so the
                // alias rows are never reached by number, and a currency built from 840 gets rate
                // 1 and the name "USD".
                if (isoCode.num == isoNumber)
                {
                    code = isoCode;
                    break;
                }
            }

            // With a match, the actual name becomes the row's letter code; without one, null is
            // passed and is not used, since the fallback sets "ERR".
            SetRealCurrency(code != null ? code.name : null, code, ref this._name, ref this._isoCode, ref this._isoNumber, ref this._conversionRate);
        }

        /// <summary>
        /// Lookup table that both constructors and GetCurrencyCodeFromNumber scan linearly and in
        /// order. Some letter codes appear on several rows, some with the same number and some with
        /// another, and the first matching row decides the result. Rows without an explicit alias
        /// or rate keep the CurrencyISOCode defaults, so only the final three USD rows carry a name
        /// alias and a rate other than 1. The table must stay declared above the static instances,
        /// because static field initializers run in textual order and those constructors read it.
        /// </summary>
        private static CurrencyISOCode[] isoCodes = new CurrencyISOCode[] {
            new CurrencyISOCode() { name = "AED", num = 784 },
            new CurrencyISOCode() { name = "AFN", num = 971 },
            new CurrencyISOCode() { name = "ALL", num =   8 },
            new CurrencyISOCode() { name = "AMD", num =  51 },
            new CurrencyISOCode() { name = "ANG", num = 532 },
            new CurrencyISOCode() { name = "AOA", num = 973 },
            new CurrencyISOCode() { name = "ARS", num =  32 },
            new CurrencyISOCode() { name = "AUD", num =  36 },
            new CurrencyISOCode() { name = "AUD", num = 3600 },
            new CurrencyISOCode() { name = "AWG", num = 533 },
            new CurrencyISOCode() { name = "AZN", num = 944 },
            new CurrencyISOCode() { name = "BAM", num = 977 },
            new CurrencyISOCode() { name = "BBD", num =  52 },
            new CurrencyISOCode() { name = "BDT", num =  50 },
            new CurrencyISOCode() { name = "BGN", num = 975 },
            new CurrencyISOCode() { name = "BHD", num =  48 },
            new CurrencyISOCode() { name = "BIF", num = 108 },
            new CurrencyISOCode() { name = "BMD", num =  60 },
            new CurrencyISOCode() { name = "BND", num =  96 },
            new CurrencyISOCode() { name = "BOB", num =  68 },
            new CurrencyISOCode() { name = "BOV", num = 984 },
            new CurrencyISOCode() { name = "BRL", num = 986 },
            new CurrencyISOCode() { name = "BSD", num =  44 },
            new CurrencyISOCode() { name = "BTN", num =  64 },
            new CurrencyISOCode() { name = "BWP", num =  72 },
            new CurrencyISOCode() { name = "BYR", num = 974 },
            new CurrencyISOCode() { name = "BZD", num =  84 },
            new CurrencyISOCode() { name = "CAD", num = 124 },
            new CurrencyISOCode() { name = "CDF", num = 976 },
            new CurrencyISOCode() { name = "CHE", num = 947 },
            new CurrencyISOCode() { name = "CHF", num = 756 },
            new CurrencyISOCode() { name = "CHF", num = 756 },
            new CurrencyISOCode() { name = "CHW", num = 948 },
            new CurrencyISOCode() { name = "CLF", num = 990 },
            new CurrencyISOCode() { name = "CLP", num = 152 },
            new CurrencyISOCode() { name = "CNY", num = 156 },
            new CurrencyISOCode() { name = "COP", num = 170 },
            new CurrencyISOCode() { name = "COU", num = 970 },
            new CurrencyISOCode() { name = "CRC", num = 188 },
            new CurrencyISOCode() { name = "CUC", num = 931 },
            new CurrencyISOCode() { name = "CUP", num = 192 },
            new CurrencyISOCode() { name = "CVE", num = 132 },
            new CurrencyISOCode() { name = "CZK", num = 203 },
            new CurrencyISOCode() { name = "CZK", num = 20300 },
            new CurrencyISOCode() { name = "DJF", num = 262 },
            new CurrencyISOCode() { name = "DKK", num = 208 },
            new CurrencyISOCode() { name = "DKK", num = 20800 },
            new CurrencyISOCode() { name = "DKK", num = 208 },
            new CurrencyISOCode() { name = "DKK", num = 208 },
            new CurrencyISOCode() { name = "DOP", num = 214 },
            new CurrencyISOCode() { name = "DZD", num =  12 },
            new CurrencyISOCode() { name = "EGP", num = 818 },
            new CurrencyISOCode() { name = "ERN", num = 232 },
            new CurrencyISOCode() { name = "ETB", num = 230 },
            new CurrencyISOCode() { name = "EUR", num = 978 },
            new CurrencyISOCode() { name = "FJD", num = 242 },
            new CurrencyISOCode() { name = "FKP", num = 238 },
            new CurrencyISOCode() { name = "GBP", num = 826 },
            new CurrencyISOCode() { name = "GEL", num = 981 },
            new CurrencyISOCode() { name = "GHS", num = 936 },
            new CurrencyISOCode() { name = "GIP", num = 292 },
            new CurrencyISOCode() { name = "GMD", num = 270 },
            new CurrencyISOCode() { name = "GNF", num = 324 },
            new CurrencyISOCode() { name = "GTQ", num = 320 },
            new CurrencyISOCode() { name = "GYD", num = 328 },
            new CurrencyISOCode() { name = "HKD", num = 344 },
            new CurrencyISOCode() { name = "HKD", num = 34400 },
            new CurrencyISOCode() { name = "HNL", num = 340 },
            new CurrencyISOCode() { name = "HRK", num = 191 },
            new CurrencyISOCode() { name = "HTG", num = 332 },
            new CurrencyISOCode() { name = "HUF", num = 348 },
            new CurrencyISOCode() { name = "IDR", num = 360 },
            new CurrencyISOCode() { name = "ILS", num = 376 },
            new CurrencyISOCode() { name = "INR", num = 356 },
            new CurrencyISOCode() { name = "INR", num = 35600 },
            new CurrencyISOCode() { name = "IQD", num = 368 },
            new CurrencyISOCode() { name = "IRR", num = 364 },
            new CurrencyISOCode() { name = "ISK", num = 352 },
            new CurrencyISOCode() { name = "JMD", num = 388 },
            new CurrencyISOCode() { name = "JOD", num = 400 },
            new CurrencyISOCode() { name = "JPY", num = 392 },
            new CurrencyISOCode() { name = "KES", num = 404 },
            new CurrencyISOCode() { name = "KGS", num = 417 },
            new CurrencyISOCode() { name = "KHR", num = 116 },
            new CurrencyISOCode() { name = "KMF", num = 174 },
            new CurrencyISOCode() { name = "KPW", num = 408 },
            new CurrencyISOCode() { name = "KRW", num = 410 },
            new CurrencyISOCode() { name = "KRW", num = 4100 },
            new CurrencyISOCode() { name = "KWD", num = 414 },
            new CurrencyISOCode() { name = "KYD", num = 136 },
            new CurrencyISOCode() { name = "KZT", num = 398 },
            new CurrencyISOCode() { name = "LAK", num = 418 },
            new CurrencyISOCode() { name = "LBP", num = 422 },
            new CurrencyISOCode() { name = "LKR", num = 144 },
            new CurrencyISOCode() { name = "LRD", num = 430 },
            new CurrencyISOCode() { name = "LSL", num = 426 },
            new CurrencyISOCode() { name = "LTL", num = 440 },
            new CurrencyISOCode() { name = "LYD", num = 434 },
            new CurrencyISOCode() { name = "MAD", num = 504 },
            new CurrencyISOCode() { name = "MDL", num = 498 },
            new CurrencyISOCode() { name = "MGA", num = 969 },
            new CurrencyISOCode() { name = "MKD", num = 807 },
            new CurrencyISOCode() { name = "MMK", num = 104 },
            new CurrencyISOCode() { name = "MNT", num = 496 },
            new CurrencyISOCode() { name = "MOP", num = 446 },
            new CurrencyISOCode() { name = "MRO", num = 478 },
            new CurrencyISOCode() { name = "MUR", num = 480 },
            new CurrencyISOCode() { name = "MVR", num = 462 },
            new CurrencyISOCode() { name = "MWK", num = 454 },
            new CurrencyISOCode() { name = "MXN", num = 484 },
            new CurrencyISOCode() { name = "MXN", num = 48400 },
            new CurrencyISOCode() { name = "MXV", num = 979 },
            new CurrencyISOCode() { name = "MYR", num = 458 },
            new CurrencyISOCode() { name = "MZN", num = 943 },
            new CurrencyISOCode() { name = "NAD", num = 516 },
            new CurrencyISOCode() { name = "NGN", num = 566 },
            new CurrencyISOCode() { name = "NIO", num = 558 },
            new CurrencyISOCode() { name = "NOK", num = 578 },
            new CurrencyISOCode() { name = "NOK", num = 578 },
            new CurrencyISOCode() { name = "NOK", num = 57800 },
            new CurrencyISOCode() { name = "NOK", num = 578 },
            new CurrencyISOCode() { name = "NPR", num = 524 },
            new CurrencyISOCode() { name = "NZD", num = 554 },
            new CurrencyISOCode() { name = "OMR", num = 512 },
            new CurrencyISOCode() { name = "PAB", num = 590 },
            new CurrencyISOCode() { name = "PEN", num = 604 },
            new CurrencyISOCode() { name = "PGK", num = 598 },
            new CurrencyISOCode() { name = "PHP", num = 608 },
            new CurrencyISOCode() { name = "PKR", num = 586 },
            new CurrencyISOCode() { name = "PLN", num = 985 },
            new CurrencyISOCode() { name = "PYG", num = 600 },
            new CurrencyISOCode() { name = "QAR", num = 634 },
            new CurrencyISOCode() { name = "RON", num = 946 },
            new CurrencyISOCode() { name = "RSD", num = 941 },
            new CurrencyISOCode() { name = "RUB", num = 643 },
            new CurrencyISOCode() { name = "RUB", num = 64300 },
            new CurrencyISOCode() { name = "RWF", num = 646 },
            new CurrencyISOCode() { name = "SAR", num = 682 },
            new CurrencyISOCode() { name = "SBD", num =  90 },
            new CurrencyISOCode() { name = "SCR", num = 690 },
            new CurrencyISOCode() { name = "SDG", num = 938 },
            new CurrencyISOCode() { name = "SEK", num = 752 },
            new CurrencyISOCode() { name = "SGD", num = 702 },
            new CurrencyISOCode() { name = "SHP", num = 654 },
            new CurrencyISOCode() { name = "SLL", num = 694 },
            new CurrencyISOCode() { name = "SOS", num = 706 },
            new CurrencyISOCode() { name = "SRD", num = 968 },
            new CurrencyISOCode() { name = "SSP", num = 728 },
            new CurrencyISOCode() { name = "STD", num = 678 },
            new CurrencyISOCode() { name = "SVC", num = 222 },
            new CurrencyISOCode() { name = "SYP", num = 760 },
            new CurrencyISOCode() { name = "SZL", num = 748 },
            new CurrencyISOCode() { name = "THB", num = 764 },
            new CurrencyISOCode() { name = "TJS", num = 972 },
            new CurrencyISOCode() { name = "TMT", num = 934 },
            new CurrencyISOCode() { name = "TND", num = 788 },
            new CurrencyISOCode() { name = "TOP", num = 776 },
            new CurrencyISOCode() { name = "TRY", num = 949 },
            new CurrencyISOCode() { name = "TTD", num = 780 },
            new CurrencyISOCode() { name = "TWD", num = 901 },
            new CurrencyISOCode() { name = "TWD", num = 90100 },
            new CurrencyISOCode() { name = "TZS", num = 834 },
            new CurrencyISOCode() { name = "UAH", num = 980 },
            new CurrencyISOCode() { name = "UGX", num = 800 },
            new CurrencyISOCode() { name = "USD", num = 840 },
            new CurrencyISOCode() { name = "USN", num = 997 },
            new CurrencyISOCode() { name = "USS", num = 998 },
            new CurrencyISOCode() { name = "UYI", num = 940 },
            new CurrencyISOCode() { name = "UYU", num = 858 },
            new CurrencyISOCode() { name = "UZS", num = 860 },
            new CurrencyISOCode() { name = "VEF", num = 937 },
            new CurrencyISOCode() { name = "VND", num = 704 },
            new CurrencyISOCode() { name = "VUV", num = 548 },
            new CurrencyISOCode() { name = "WST", num = 882 },
            new CurrencyISOCode() { name = "XAF", num = 950 },
            new CurrencyISOCode() { name = "XAG", num = 961 },
            new CurrencyISOCode() { name = "XAU", num = 959 },
            new CurrencyISOCode() { name = "XBA", num = 955 },
            new CurrencyISOCode() { name = "XBB", num = 956 },
            new CurrencyISOCode() { name = "XBC", num = 957 },
            new CurrencyISOCode() { name = "XBD", num = 958 },
            new CurrencyISOCode() { name = "XCD", num = 951 },
            new CurrencyISOCode() { name = "XDR", num = 960 },
            new CurrencyISOCode() { name = "XOF", num = 952 },
            new CurrencyISOCode() { name = "XPD", num = 964 },
            new CurrencyISOCode() { name = "XPF", num = 953 },
            new CurrencyISOCode() { name = "XPT", num = 962 },
            new CurrencyISOCode() { name = "XSU", num = 994 },
            new CurrencyISOCode() { name = "XTS", num = 963 },
            new CurrencyISOCode() { name = "XUA", num = 965 },
            new CurrencyISOCode() { name = "XXX", num = 999 },
            new CurrencyISOCode() { name = "YER", num = 886 },
            new CurrencyISOCode() { name = "ZAR", num = 710 },
            new CurrencyISOCode() { name = "ZMW", num = 967 },
            new CurrencyISOCode() { name = "ZWL", num = 932 },
            new CurrencyISOCode() { name = "USD", num = 840, alias = "Playcredits", conversionRate = 0.01f },
            new CurrencyISOCode() { name = "USD", num = 840, alias = "Kreds", conversionRate = 0.092f },
            new CurrencyISOCode() { name = "USD", num = 840, alias = "Test", conversionRate = 0.1f}
        };
 
        /// <value>Represents the United States Dollar currency object.</value>
        public readonly static RealCurrency USD = new RealCurrency("USD");

        /// <value>Represents the Canadian Dollar currency object.</value>
        public readonly static RealCurrency CAD = new RealCurrency("CAD");

        /// <value>Represents the Great British Pound currency object.</value>
        public readonly static RealCurrency GBP = new RealCurrency("GBP");

        /// <value>Represents the Australian Dollar currency object.</value>
        public readonly static RealCurrency AUD = new RealCurrency("AUD");

        /// <value>Represents the Singapore Dollar currency object.</value>
        public readonly static RealCurrency SGD = new RealCurrency("SGD");

        /// <value>Represents the Kreds currency object.</value>
        public readonly static RealCurrency Kreds = new RealCurrency("Kreds");

        /// <value>Represents the Playcredits currency object.</value>
        public readonly static RealCurrency Playcredits = new RealCurrency("Playcredits");

        /// <value>Represents the Test currency object.</value>
        public readonly static RealCurrency Test = new RealCurrency("Test");

        /// <summary>
        /// Returns the iso number from a given google display price.
        /// </summary>
        /// <param name="googleDisplayPrice">The google display price.</param>
        /// <returns>The iso number.</returns>
        public static int GetIsoNumberFromGoogleDisplayPrice(string googleDisplayPrice)
        {
            // Reads every decimal digit in the string, in order, as one integer and skips all
            // other characters, so "1.99" yields 199 and a string with no digits yields 0.
            var num = 0;
            // A null argument throws here when Length is read; an empty string skips the loop and
            // returns 0.
            for (var i = 0; i < googleDisplayPrice.Length; i++)
            {
                var c = googleDisplayPrice[i];
                if (c >= '0' && c <= '9')
                {
                    // Shifts the earlier digits one decimal place left and appends this one: for
                    // '1', '9', '9', num goes 1, 19, 199. In the default unchecked context, more
                    // digits than an int can hold wrap around silently.
                    num = num * 10 + (c - '0');
                }
            }

            return num;
        }

        /// <summary>
        /// Writes through ref parameters rather than to the fields directly, since readonly fields
        /// cannot be assigned outside a constructor; both constructors pass their own fields. The
        /// name argument is used only when code is not null.
        /// </summary>
        private void SetRealCurrency(string name, CurrencyISOCode code, ref string _name, ref string _isoCode, ref int _isoNumber, ref float _conversionRate)
        {
            if (code == null)
            {
                // Fallback for null or unmatched input. It reports "ERR" as its actual name but
                // otherwise acts as USD with code 840 and a 0.01 rate, so an amount of 100
                // converts to 1.
                _name = "ERR";
                _conversionRate = 0.01f;
                _isoCode = "USD";
                _isoNumber = 840;
                return;
            }

            // The caller's name is kept instead of code.name, so a lookup by alias keeps the alias
            // as its actual name.
            _name = name;
            // This is 1 unless the row sets its own rate.
            _conversionRate = code.conversionRate;
            _isoCode = code.name;
            _isoNumber = code.num;
        }

        /// <summary>
        /// Returns the currency code for a given iso number.
        /// </summary>
        /// <returns>The currency code, or an empty string if none matches.</returns>
        public static string GetCurrencyCodeFromNumber(int number)
        {
            // Same first-match scan as the number constructor; 840 returns "USD".
            for (var i = 0; i < RealCurrency.isoCodes.Length; i++)
            {
                var isoCode = RealCurrency.isoCodes[i];
                if (isoCode.num == number)
                {
                    return isoCode.name;
                }
            }

            // An unknown number yields an empty string, unlike the number constructor, which falls
            // back to the error currency.
            return string.Empty;
        }

        /// <summary>
        /// Returns whether or not this is a virtual currency.
        /// </summary>
        /// <returns>True if this is a virtual currency, false otherwise.</returns>
        public override bool IsVirtual()
        {
            // No instance of this class is virtual, so the inherited IsReal returns true.
            return false;
        }

        /// <summary>
        /// Returns the corrected currency name. (Eg. Kreds = USD)
        /// </summary>
        /// <returns>The corrected currency name.</returns>
        public override string GetCorrectedName()
        {
            // Example: Kreds returns "USD", GBP returns "GBP", and the fallback returns "USD".
            return this._isoCode;
        }

        /// <summary>
        /// Returns the actual currency name.
        /// </summary>
        /// <returns>The actual currency name.</returns>
        public override string GetActualName()
        {
            // Returns the alias for alias lookups and "ERR" for the fallback, so it can differ
            // from GetCorrectedName.
            return this._name;
        }

        /// <summary>
        /// Returns the conversation rate to USD.
        /// </summary>
        /// <returns>The conversion rate to USD.</returns>
        public override float GetConversionRate()
        {
            // Fixed at construction; CurrencyAmount multiplies its amount by this value.
            return this._conversionRate;
        }

        /// <summary>
        /// One table row: name is the letter code, num the numeric code, and alias an optional
        /// other name that the name constructor also accepts.
        /// </summary>
        private class CurrencyISOCode
        {
            public string name;
            public int num;
            public string alias = string.Empty;
            /// <summary>
            /// Rows that don't set a rate convert at 1, so an amount in a plain currency, such as
            /// 10 GBP, comes out of GetCorrectedAmount unchanged as 10.
            /// </summary>
            public float conversionRate = 1f;
        }
    }
}
