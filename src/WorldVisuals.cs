using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// How the terrain is drawn: tiles under buildings are drawn flat.
	/// </summary>
	public class WorldVisuals
	{
		/// <summary>
		/// The terrain is drawn in square regions of this many tiles.
		/// </summary>
		public const int REGION_SIZE = 32;

		private readonly bool[] _flat;

		private readonly bool[] _regionVisible;

		public WorldVisuals(int size)
		{
			_flat = new bool[size * size];
			int perRow = (size + REGION_SIZE - 1) / REGION_SIZE;
			_regionVisible = new bool[perRow * perRow];
			SetAllRegionRenderVisibility(true);
		}

		/// <summary>
		/// Builds terrain and water meshes of regions.
		/// </summary>
		public TerrainMeshGenerator meshGenerator { get; } = new TerrainMeshGenerator();

		public static int GetRegionsPerRow()
		{
			return (World.Size + REGION_SIZE - 1) / REGION_SIZE;
		}

		public void SetAllRegionRenderVisibility(bool visible)
		{
			for (int i = 0; i < _regionVisible.Length; i++)
			{
				_regionVisible[i] = visible;
			}
		}

		public void SetRegionRenderVisibility(int regionX, int regionY, bool visible)
		{
			_regionVisible[regionY * GetRegionsPerRow() + regionX] = visible;
		}

		public bool IsRegionVisible(int regionX, int regionY)
		{
			return _regionVisible[regionY * GetRegionsPerRow() + regionX];
		}

		public void SetFlat(IEnumerable<int> tiles, bool flat)
		{
			foreach (int tile in tiles)
			{
				_flat[tile] = flat;
			}
		}

		public bool IsFlat(int tile)
		{
			return _flat[tile];
		}
	}
}
