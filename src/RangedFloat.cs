using System;

namespace BelnoTor
{
	/// <summary>
	/// A range of numbers from min to max.
	/// </summary>
	[Serializable]
	public struct RangedFloat
	{
		public float min;
		public float max;

		public RangedFloat(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// A value between min and max; deterministic draws come from the world's seeded random.
		/// </summary>
		public float RandomInRange(bool deterministic = false)
		{
			if (deterministic)
			{
				return min + (float) ManagerBehaviour<World>.instance.deterministicRandom.NextDouble() * (max - min);
			}

			return UnityEngine.Random.Range(min, max);
		}
	}
}
