using System;

namespace BelnoTor
{
	/// <summary>
	/// An inclusive range of whole numbers.
	/// </summary>
	[Serializable]
	public struct RangedInt
	{
		public int min;
		public int max;

		public RangedInt(int min, int max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// A value from min to max, both included; deterministic draws come from the world's
		/// seeded random so the same seed gives the same values.
		/// </summary>
		public int RandomInRange(bool deterministic = false)
		{
			if (deterministic)
			{
				return ManagerBehaviour<World>.instance.deterministicRandom.Next(min, max + 1);
			}

			return UnityEngine.Random.Range(min, max + 1);
		}
	}
}
