// Stand-in for UnityEngine.Random: the engine's global, seedable random source (xorshift128).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		/// <summary>Restarts the sequence from a seed; the same seed gives the same numbers.</summary>
		public static void InitState(int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		private static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary>A float in 0..1, both ends included.</summary>
		public static float value => (Next() & 0x7FFFFFu) / 8388607f;

		/// <summary>A float in min..max, both ends included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;

		/// <summary>An int from min up to but not including max (max down to min excluded when min &gt; max).</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + (long)(Next() % (uint)((long)max - min)));
			if (min > max)
				return (int)(min - (long)(Next() % (uint)((long)min - max)));
			return min;
		}

		/// <summary>A point spread evenly over the disc of radius 1.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * 2f * Mathf.PI;
				float radius = Mathf.Sqrt(value);
				return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
			}
		}
	}
}
