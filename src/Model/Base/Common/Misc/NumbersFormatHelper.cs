/*
 * Formats numbers for display. Values under 10000 print unchanged in invariant culture; larger
 * values are divided by 1000 and given a K suffix, so 25300 becomes 25.3K. The int and float
 * overloads widen to double.
 */
using System.Globalization;

namespace Assets.Model.Base.Common.Misc
{
	public static class NumbersFormatHelper
	{
		private const double Thousands = 1000.0;

		private const double TenThousands = 10000.0;

		public static string FormatNumber(double num)
		{
			if (num < TenThousands)
			{
				return num.ToString(CultureInfo.InvariantCulture);
			}
			return $"{num / Thousands}K";
		}

		public static string FormatNumber(int num)
		{
			return FormatNumber((double)num);
		}

		public static string FormatNumber(float num)
		{
			return FormatNumber((double)num);
		}
	}
}
