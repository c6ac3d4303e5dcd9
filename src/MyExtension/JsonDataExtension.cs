/*
 * Extension helpers for LitJson values: they convert values to bool, int, long, float and string
 * lists, search arrays of typed events, read object keys, and format whole numbers as short unit
 * strings. The short-number path starts at ToShortNumber or ToRangeNumber, reads the app locale
 * and goes to NumberWithUnit. NumberWithUnit picks Chinese units grouped by four digits for "zh"
 * locales and K/M/G/T grouped by three digits otherwise, then trims zero fractions. No state is
 * kept between calls.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Globalization;

namespace MyExtension
{
	public static class JsonDataExtension
	{
		/// <summary>
		/// Parses the value through ToLong, so text that is not a whole number throws before any
		/// formatting happens.
		/// </summary>
		public static string ToShortNumber(this JsonData data)
		{
			var n = ToLong (data);
			return ToShortNumber (n);
		}

		public static string ToShortNumber(this int n)
		{
			return ToShortNumber ((long)n);
		}

		public static string ToShortNumber(this long n)
		{
			var locale = AppInfo.Locale;
			return NumberWithUnit (n, locale);
		}

		/// <summary>
		/// The sign is removed first and added back at the end, so both digit-grouping helpers only
		/// ever see non-negative numbers.
		/// </summary>
		public static string NumberWithUnit(long n, string locale)
		{
			var units  = new List<string> { "K", "M", "G", "T" };
			string output=string.Empty, signal = string.Empty;

			if(n<0)
			{
				n = -n;
				signal = "-";
			}

			// "zh-CN" must be tested before the general "zh" prefix; otherwise the simplified
			// units would never be chosen.
			if (locale.Equals ("zh-CN")) {
				units = new List<string> { "万", "亿", "万亿" };
				output = SeperateFor4Digits (n, units);
			} else if (locale.StartsWith ("zh")) {
				units = new List<string> { "萬", "億", "萬億" };
				output = SeperateFor4Digits (n, units);
			} else {
				units = new List<string>{ "K", "M", "G", "T" };
				output = SeperateFor3Digits (n, units);
			} 

			// Removes a fraction made only of zeros when it sits directly before a unit, so "2.0K"
			// becomes "2K".
			foreach (var unit in units) {
				output = output.Replace (".000"+unit, unit);
				output = output.Replace (".00"+unit, unit);
				output = output.Replace (".0"+unit, unit);
			}
			return signal+output;
		}

		/// <summary>
		/// Each unit band shows fewer decimals as the scaled value grows. For example, 1500 is
		/// below 10,000, so it is 1.5f formatted with ".##", giving "1.5K". 250,000 falls in the F0
		/// band and gives "250K". Anything from 100 trillion up stays in the last "T" branch.
		/// </summary>
		public static string SeperateFor3Digits(long n, List<string> units)
		{
			if (n < 1000)
				return n.ToString ();
			else if (n < 10 * 1000)
				return string.Format ("{0:.##}{1}", n / 1000f, units [0]);
			else if (n < 100 * 1000)
				return string.Format ("{0:.#}{1}", n / 1000f, units [0]);
			else if (n < 1000 * 1000)
				return string.Format ("{0:F0}{1}", n / 1000f, units [0]);
			else if (n < 10 * 1000 * 1000)
				return string.Format ("{0:.##}{1}", n / 1000000f, units [1]);
			else if (n < 100 * 1000 * 1000)
				return string.Format ("{0:.#}{1}", n / 1000000f, units [1]);
			else if (n < 1000 * 1000 * 1000)
				return string.Format ("{0:F0}{1}", n / 1000000f, units [1]);
			else if (n < 10L * 1000 * 1000 * 1000)
				return string.Format ("{0:.##}{1}", n / 1000000000f, units [2]);
			else if (n < 100L * 1000 * 1000 * 1000)
				return string.Format ("{0:.#}{1}", n / 1000000000f, units [2]);
			else if (n < 1000L * 1000 * 1000 * 1000)
				return string.Format ("{0:F0}{1}", n / 1000000000f, units [2]);
			else if (n < 10L * 1000 * 1000 * 1000 * 1000)
				return string.Format ("{0:.##}{1}", n / 1000000000000f, units [3]);
			else if (n < 100L * 1000 * 1000 * 1000 * 1000)
				return string.Format ("{0:.#}{1}", n / 1000000000000f, units [3]);
			else
				return string.Format ("{0:F0}{1}", n / 1000000000000f, units [3]);
		}

		/// <summary>
		/// Uses steps of ten thousand, so the bands are 10^4 for units[0], 10^8 for units[1] and
		/// 10^12 for units[2]. For example, 123456 is below 1,000,000, so it is 12.3456f formatted
		/// with ".##", giving "12.35" plus units[0]. Values below 10,000 are printed in full.
		/// </summary>
		public static string SeperateFor4Digits(long n, List<string> units)
		{
			if (n < 10 * 1000)
				return n.ToString ();
			else if (n < 100 * 1000)
				return string.Format ("{0:.###}{1}", n / 10000f, units [0]);
			else if (n < 1000 * 1000)
				return string.Format ("{0:.##}{1}", n / 10000f, units [0]);
			else if (n < 10 * 1000 * 1000)
				return string.Format ("{0:.#}{1}", n / 10000f, units [0]);
			else if (n < 100 * 1000 * 1000)
				return string.Format ("{0:F0}{1}", n / 10000f, units [0]);
			else if (n < 1000 * 1000 * 1000)
				return string.Format ("{0:.###}{1}", n / 100000000f, units [1]);
			else if (n < 10L * 1000 * 1000 * 1000)
				return string.Format ("{0:.##}{1}", n / 100000000f, units [1]);
			else if (n < 100L * 1000 * 1000 * 1000)
				return string.Format ("{0:.#}{1}", n / 100000000f, units [1]);
			else if (n < 1000L * 1000 * 1000 * 1000)
				return string.Format ("{0:F0}{1}", n / 100000000f, units [1]);
			else if (n < 10L * 1000 * 1000 * 1000 * 1000)
				return string.Format ("{0:.###}{1}", n / 1000000000000f, units [2]);
			else if (n < 100L * 1000 * 1000 * 1000 * 1000)
				return string.Format ("{0:.##}{1}", n / 1000000000000f, units [2]);
			else if (n < 1000L * 1000 * 1000 * 1000 * 1000)
				return string.Format ("{0:.#}{1}", n / 1000000000000f, units [2]);
			else
				return string.Format ("{0:F0}{1}", n / 1000000000000f, units [2]);
		}

		/// <summary>
		/// Goes through the same short-number formatting as ToShortNumber; there is no separate
		/// range logic.
		/// </summary>
		public static string ToRangeNumber(this JsonData data)
		{
			long n = ToLong (data);
			return ToRangeNumber (n);
		}

		public static string ToRangeNumber(this long n)
		{
			return ToShortNumber(n);
		}

		public static bool ToBool(this JsonData data)
		{
			// Returns true only when the value's text is exactly "True"; any other text gives
			// false.
			return data.ToString () == "True";
		}
		public static int ToInteger(this JsonData data)
		{
			// Convert parses the text, so fractional or non-numeric text throws instead of
			// rounding.
			return Convert.ToInt32 (data.ToString ());
		}
		public static long ToLong(this JsonData data)
		{
			return Convert.ToInt64 (data.ToString ());
		}
		public static float ToFloat(this JsonData data)
		{
			// Invariant culture makes "." the decimal separator whatever the device locale is.
			return float.Parse (data.ToString (), CultureInfo.InvariantCulture.NumberFormat);
		}

		public static List<string> ToStringList(this JsonData data)
		{
			var list = new List<string>();
			for (int j = 0; j < data.Count; j++){
				list.Add (data [j].ToString ());
			}
			return list;
		}


		/// <summary>
		/// Expects an array of objects and returns the first one whose "type" text matches, or null
		/// if none matches.
		/// </summary>
		public static JsonData FindEvent(this JsonData data, string eventType)
		{
			for (int i = 0; i < data.Count; i++) {
				if (data [i] ["type"].ToString () == eventType) {
					return data [i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true if any listed event type is present; an empty array gives false.
		/// </summary>
		public static bool Exist(this JsonData data, string[] events)
		{
			foreach (var eventName in events) {
				if (Exist (data, eventName))
					return true;
			}
			return false;
		}

		public static bool Exist(this JsonData data, string eventName)
		{
			for (int i = 0; i < data.Count; i++) {
				if (data [i] ["type"].ToString () == eventName) {
					return true;
				}
			}
			return false;
		}

		public static void AssetEqual(this JsonData thisOne, JsonData otherOne)
		{
			// Only logs the mismatch and carries on; it does not throw.
			if (!thisOne.Equals (otherOne)) {
				Debug.LogError ("Jsondata Assert Fail: " + thisOne + " != " + otherOne);
			}
		}

		/// <summary>
		/// Turns every value into its string form, so the resulting JSON holds only string values,
		/// and a null value would fail at ToString.
		/// </summary>
		public static JsonData ToJsonData(this Hashtable hashData)
		{
			var myhash = new Hashtable();
			foreach(DictionaryEntry item in hashData)
			{
				myhash.Add(item.Key, item.Value.ToString());
			}
			return JsonMapper.ToObject (JsonMapper.ToJson (myhash));
		}

		public static bool ContainsKey(this JsonData data, string key)
		{
			// Gives false for a null value, a value that is not an object, a missing key, or a key
			// whose value is null.
			if (data != null && data.IsObject && ((IDictionary)data).Contains(key)){
				return data[key]!=null;
			}
			return false;
		}

		public static List<string> Keys(this JsonData data)
		{
			// Returns an empty list when the value is null or is not an object.
			var keys = new List<string>();
			if (data != null && data.IsObject){
				foreach(var key in ((IDictionary)data).Keys){
					keys.Add(key.ToString());
				}
			}
			return keys;
		}
	}
}
