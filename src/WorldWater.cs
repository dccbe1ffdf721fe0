namespace BelnoTor
{
	/// <summary>
	/// Water depth in height levels per tile; a tile whose ground lies below the ground level is
	/// water.
	/// </summary>
	public class WorldWater
	{
		private byte[] _water;
		private bool _assigned;

		public WorldWater(int size, WorldHeight height)
		{
			_water = new byte[size * size];
			waterLevel = (WorldHeight.GROUND_LEVEL - 0.5f) * height.levelHeight;
			waterBodies = new WaterBodies(this);
		}

		public WaterBodies waterBodies { get; }

		/// <summary>
		/// Height of the water surface in world units.
		/// </summary>
		public float waterLevel { get; }

		public byte[] water => _water;

		public void SetWaterData(byte[] water)
		{
			_water = water;
			_assigned = true;
		}

		/// <summary>
		/// True when SetWaterData was called since the last call; clears the mark.
		/// </summary>
		public bool TakeAssigned()
		{
			bool assigned = _assigned;
			_assigned = false;
			return assigned;
		}

		public bool IsWater(int tile)
		{
			return _water[tile] > 0;
		}

		/// <summary>
		/// True when some but not all corners of the tile lie below the ground level.
		/// </summary>
		public bool IsPartiallyWater(int tile)
		{
			World.Height.GetCorners(tile, out byte h00, out byte h10, out byte h01, out byte h11);
			int below = (h00 < WorldHeight.GROUND_LEVEL ? 1 : 0) + (h10 < WorldHeight.GROUND_LEVEL ? 1 : 0) + (h01 < WorldHeight.GROUND_LEVEL ? 1 : 0) + (h11 < WorldHeight.GROUND_LEVEL ? 1 : 0);
			return below > 0 && below < 4;
		}

		public int GetWaterDepth(int tile)
		{
			return _water[tile];
		}

		/// <summary>
		/// Derives the water of every tile from the terrain height.
		/// </summary>
		public void UpdateFromHeight(WorldHeight height)
		{
			for (int tile = 0; tile < _water.Length; tile++)
			{
				byte h = height.GetHeightTile(tile);
				_water[tile] = h < WorldHeight.GROUND_LEVEL ? (byte) (WorldHeight.GROUND_LEVEL - h) : (byte) 0;
			}
		}
	}
}
