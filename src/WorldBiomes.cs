namespace BelnoTor
{
	/// <summary>
	/// The biome of every tile.
	/// </summary>
	public class WorldBiomes
	{
		public Biome[] biomes;

		public WorldBiomes(int size)
		{
			biomes = new Biome[size * size];
		}

		/// <summary>
		/// The biomes at the corners of a drawing region, laid out as WorldHeight.GetRegionHeights.
		/// </summary>
		public Biome[] GetRegionBiomes(int regionX, int regionY, Biome[] result)
		{
			int side = WorldVisuals.REGION_SIZE + 1;
			for (int j = 0; j < side; j++)
			{
				for (int i = 0; i < side; i++)
				{
					int x = System.Math.Min(regionX * WorldVisuals.REGION_SIZE + i, World.Size - 1);
					int y = System.Math.Min(regionY * WorldVisuals.REGION_SIZE + j, World.Size - 1);
					result[j * side + i] = biomes[Tile.GetIndex(x, y)];
				}
			}
			return result;
		}
	}
}
