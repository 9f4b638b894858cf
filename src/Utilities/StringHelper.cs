namespace Utilities
{
	public static class StringHelper
	{
		/// <summary>
		/// Pads a number with leading zeros to the width: ("7", 2) gives "07".
		/// </summary>
		public static string PadIntegerInString(string number, int width)
		{
			return number.PadLeft(width, '0');
		}

		/// <summary>
		/// 1 gives "1st", 2 "2nd", 3 "3rd", 11 "11th", 22 "22nd".
		/// </summary>
		public static string Ordinal(int number)
		{
			int lastTwo = number % 100;
			if (lastTwo >= 11 && lastTwo <= 13)
			{
				return number + "th";
			}
			switch (number % 10)
			{
			case 1:
				return number + "st";
			case 2:
				return number + "nd";
			case 3:
				return number + "rd";
			default:
				return number + "th";
			}
		}
	}
}
