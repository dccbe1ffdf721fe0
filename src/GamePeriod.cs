using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A length of game time in years, months and days (12 months of 30 days).
	/// </summary>
	[Serializable]
	public struct GamePeriod
	{
		public static readonly GamePeriod month = new GamePeriod { months = 1 };

		public int years;
		public int months;
		public int days;

		/// <summary>
		/// The time from MIN_DATE to the given date.
		/// </summary>
		public GamePeriod(GameDate date)
		{
			years = 0;
			months = 0;
			days = 0;
			this = AddDays(date.CountDays());
		}

		public int CountDays()
		{
			return years * GameDate.DAYS_PER_YEAR + months * GameDate.DAYS_PER_MONTH + days;
		}

		/// <summary>
		/// Adds the days and spreads the total over years, months and days again.
		/// </summary>
		public GamePeriod AddDays(int count)
		{
			int total = CountDays() + count;
			return new GamePeriod {
				years = total / GameDate.DAYS_PER_YEAR,
				months = total % GameDate.DAYS_PER_YEAR / GameDate.DAYS_PER_MONTH,
				days = total % GameDate.DAYS_PER_MONTH
			};
		}

		/// <summary>
		/// E.g. "1 year, 3 days": the parts that are not zero, joined by separator; "0 days" for
		/// an empty period.
		/// </summary>
		public string ToString(GeneralLocalizations localizations, string separator)
		{
			GeneralLocalizations.Time words = localizations.time;
			var parts = new List<string>();
			if (years != 0)
			{
				parts.Add(years + " " + (years == 1 ? words.year : words.years));
			}
			if (months != 0)
			{
				parts.Add(months + " " + (months == 1 ? words.month : words.months));
			}
			if (days != 0 || parts.Count == 0)
			{
				parts.Add(days + " " + (days == 1 ? words.day : words.days));
			}

			return string.Join(separator, parts);
		}
	}
}
