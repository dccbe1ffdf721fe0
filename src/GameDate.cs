using System;

namespace BelnoTor
{
	/// <summary>
	/// A day of the game calendar: years of 12 months of 30 days, counted from year 1, month 1,
	/// day 1 (MIN_DATE, day number 0, also the default value).
	/// </summary>
	[Serializable]
	public struct GameDate : IEquatable<GameDate>, IComparable<GameDate>
	{
		public const int DAYS_PER_MONTH = 30;
		public const int MONTHS_PER_YEAR = 12;
		public const int DAYS_PER_YEAR = DAYS_PER_MONTH * MONTHS_PER_YEAR;

		public static readonly GameDate MIN_DATE = new GameDate(1, 1, 1);

		[SavegameSerialized]
		private int _dayNumber;

		public int Year => FloorDiv(_dayNumber, DAYS_PER_YEAR) + 1;
		public int Month => (_dayNumber - (Year - 1) * DAYS_PER_YEAR) / DAYS_PER_MONTH + 1;
		public int Day => (_dayNumber - (Year - 1) * DAYS_PER_YEAR) % DAYS_PER_MONTH + 1;

		/// <summary>
		/// Months and days beyond their range carry over, e.g. month 13 is month 1 of the next
		/// year and month 0 is month 12 of the year before.
		/// </summary>
		public GameDate(int year, int month, int day)
		{
			_dayNumber = (year - 1) * DAYS_PER_YEAR + (month - 1) * DAYS_PER_MONTH + (day - 1);
		}

		public static GameDate FromDays(int days)
		{
			return new GameDate { _dayNumber = days };
		}

		private static int FloorDiv(int a, int b)
		{
			int q = a / b;
			return (a % b != 0 && (a < 0) != (b < 0)) ? q - 1 : q;
		}

		/// <summary>
		/// The day number: days since MIN_DATE.
		/// </summary>
		public int CountDays()
		{
			return _dayNumber;
		}

		public GameDate AddDays(int days)
		{
			return FromDays(CountDays() + days);
		}

		public GameDate AddMonths(int months)
		{
			return new GameDate(Year, Month + months, Day);
		}

		public string ToUiString()
		{
			return Day + " " + (BelnoTor.Month) (1 << (Month - 1)) + " " + Year;
		}

		public static GameDate operator +(GameDate date, GamePeriod period)
		{
			return date.AddDays(period.CountDays());
		}

		public static GameDate operator -(GameDate date, GamePeriod period)
		{
			return date.AddDays(-period.CountDays());
		}

		public static GamePeriod operator -(GameDate a, GameDate b)
		{
			return new GamePeriod().AddDays(a.CountDays() - b.CountDays());
		}

		public static bool operator ==(GameDate a, GameDate b)
		{
			return a.CountDays() == b.CountDays();
		}

		public static bool operator !=(GameDate a, GameDate b)
		{
			return !(a == b);
		}

		public static bool operator <(GameDate a, GameDate b)
		{
			return a.CountDays() < b.CountDays();
		}

		public static bool operator >(GameDate a, GameDate b)
		{
			return a.CountDays() > b.CountDays();
		}

		public static bool operator <=(GameDate a, GameDate b)
		{
			return a.CountDays() <= b.CountDays();
		}

		public static bool operator >=(GameDate a, GameDate b)
		{
			return a.CountDays() >= b.CountDays();
		}

		public int CompareTo(GameDate other)
		{
			return CountDays().CompareTo(other.CountDays());
		}

		public bool Equals(GameDate other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is GameDate other && this == other;
		}

		public override int GetHashCode()
		{
			return CountDays();
		}

		public override string ToString()
		{
			return Year + "-" + Month + "-" + Day;
		}
	}
}
