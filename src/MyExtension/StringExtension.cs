using System;

namespace MyExtension
{
	public static class StringExtension
	{
		/// <summary>
		/// Parses a label's text as an integer; text that is not one throws FormatException.
		/// </summary>
		public static int ToInteger(this string text)
		{
			return Convert.ToInt32(text);
		}
	}
}
