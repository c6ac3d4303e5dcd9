/*
 * Formats longs with comma group separators and parses them back, using the invariant culture so
 * the device locale never changes the text.
 */
using System.Globalization;

namespace NumberExtension
{
	public static class ThousandFormatExtension
	{
		// 1234567 gives "1,234,567" whatever the device culture.
		public static string ToThousandFormatString(this long number)
		{
			return number.ToString("N0", CultureInfo.InvariantCulture);
		}

		public static long ParseThousandFormatToNumber(this string text)
		{
			// "-1,234" parses; a decimal point or spaces throw FormatException.
			return long.Parse(text, NumberStyles.AllowThousands | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}
}
