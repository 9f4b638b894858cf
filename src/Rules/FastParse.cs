using System.Globalization;

namespace Rules
{
	public static class FastParse
	{
		/// <summary>
		/// Parses an optionally signed decimal integer; anything else throws a FormatException.
		/// </summary>
		public static int parseInt(string s)
		{
			return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}
}
