/*
 * Every overload runs the integer split first; the text overloads then write the parts into a
 * StringBuilder, and a caller may pass its own builder to reuse, which is emptied before writing.
 */
using System.Text;

namespace Utilities
{
	/// <summary>
	/// Splits a time in seconds into hours, minutes, seconds and milliseconds, and writes it as
	/// "mm:ss.fff", with "h:" in front from an hour on.
	/// </summary>
	public static class TimeHelper
	{
		public static void GetTimeFormat(double totalSeconds, out int hours, out int minutes, out int seconds, out int milliseconds)
		{
			// Rounding to whole milliseconds first lets carries reach the larger units: 59.9996 s
			// becomes 60000 ms and prints "01:00.000". A negative time counts as zero.
			long totalMilliseconds = (long)System.Math.Round(totalSeconds * 1000.0);
			if (totalMilliseconds < 0)
			{
				totalMilliseconds = 0;
			}
			milliseconds = (int)(totalMilliseconds % 1000);
			seconds = (int)(totalMilliseconds / 1000 % 60);
			minutes = (int)(totalMilliseconds / 60000 % 60);
			// Hours do not wrap at a day: 90000 s gives 25 hours.
			hours = (int)(totalMilliseconds / 3600000);
		}

		public static void GetTimeFormat(double totalSeconds, out int hours, out int minutes, out int seconds, out int milliseconds, out string text)
		{
			GetTimeFormat(totalSeconds, out hours, out minutes, out seconds, out milliseconds, out text, new StringBuilder(12));
		}

		public static void GetTimeFormat(double totalSeconds, out int hours, out int minutes, out int seconds, out int milliseconds, out string text, StringBuilder builder)
		{
			GetTimeFormat(totalSeconds, out hours, out minutes, out seconds, out milliseconds);
			builder.Length = 0;
			// The hour part appears only from an hour on and is not padded: 75.5 s gives
			// "01:15.500", and 3725 s gives "1:02:05.000".
			if (hours > 0)
			{
				builder.Append(hours).Append(':');
			}
			builder.Append(minutes.ToString("00")).Append(':').Append(seconds.ToString("00")).Append('.').Append(milliseconds.ToString("000"));
			text = builder.ToString();
		}
	}
}
