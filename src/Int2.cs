/*
 * A mutable pair of ints with component-wise addition and subtraction, value equality that
 * compares both coordinates, and a hash so pairs can key dictionaries and sets.
 */
using System;

namespace BelnoTor
{
	/// <summary>
	/// A pair of ints, mostly tile coordinates.
	/// </summary>
	[Serializable]
	public struct Int2 : IEquatable<Int2>
	{
		public static readonly Int2 zero = new Int2(0, 0);

		public int x;
		public int y;

		public Int2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// The Euclidean length, e.g. of the step between two tiles.
		/// </summary>
		public float length => (float) Math.Sqrt(x * x + y * y);

		public static Int2 operator +(Int2 a, Int2 b)
		{
			return new Int2(a.x + b.x, a.y + b.y);
		}

		public static Int2 operator -(Int2 a, Int2 b)
		{
			return new Int2(a.x - b.x, a.y - b.y);
		}

		public static bool operator ==(Int2 a, Int2 b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Int2 a, Int2 b)
		{
			return !(a == b);
		}

		public bool Equals(Int2 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			// A null or any boxed value of another type gives false.
			return obj is Int2 other && this == other;
		}

		public override int GetHashCode()
		{
			// Scaling x by 397 keeps swapped pairs apart, e.g. (1, 2) hashes to 397 ^ 2 = 399 but
			// (2, 1) to 794 ^ 1 = 795.
			return (x * 397) ^ y;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}
