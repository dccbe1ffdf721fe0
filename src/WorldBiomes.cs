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
	}
}
