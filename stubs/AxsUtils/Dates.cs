// Stand-in for AxsUtils.Dates (the AxsUtils library can't be had): dates as invariant text
// and their age in whole days.
using System;
using System.Globalization;

namespace AxsUtils
{
	public sealed class Dates
	{
		private const string Format = "yyyy-MM-dd";

		private Dates() { }

		public static DateTime TodayDate
		{
			get { return DateTime.Today; }
		}

		public static string DateToString(DateTime date)
		{
			return date.ToString(Format, CultureInfo.InvariantCulture);
		}

		public static DateTime StringToDate(string text)
		{
			return DateTime.ParseExact(text, Format, CultureInfo.InvariantCulture);
		}

		public static int DaysOld(DateTime date)
		{
			return (TodayDate - date.Date).Days;
		}
	}
}
