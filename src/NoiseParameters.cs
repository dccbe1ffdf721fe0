/*
 * Plain serializable set of noise settings with no logic. FormerlySerializedAs lets amplitude load
 * values saved under the name height.
 */
using System;

namespace BelnoTor
{
	[Serializable]
	public class NoiseParameters
	{
		public int octaves;
		[UnityEngine.Serialization.FormerlySerializedAs("height")]
		public float amplitude;
		public float frequency;
		public float lacunarity;
		public float persistence;
		public float exponent;
	}
}
