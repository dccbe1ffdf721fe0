using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Pollution of each tile of the world.
	/// </summary>
	public class PollutionManager : ManagerBehaviour<PollutionManager>
	{
		/// <summary>
		/// Which tiles a pollution effect reaches.
		/// </summary>
		public enum Terrain
		{
			ALL,
			GROUND,
			WATER
		}

		private float[] _pollution = new float[0];

		/// <summary>
		/// Pollution at the tile; the grid follows the size of the world.
		/// </summary>
		public float GetPollution(int tile)
		{
			if (_pollution.Length != World.Size * World.Size)
			{
				_pollution = new float[World.Size * World.Size];
			}
			return _pollution[tile];
		}

		/// <summary>
		/// Lowers the tile's pollution by the amount, not below zero.
		/// </summary>
		public void Clean(int tile, float amount)
		{
			_pollution[tile] = Mathf.Max(0f, GetPollution(tile) - amount);
		}
	}
}
