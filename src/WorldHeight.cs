using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Terrain height in whole levels, one byte per tile corner (see TileEdge). Level 12 is the
	/// ground level at the sea: corners below it lie under water.
	/// </summary>
	public class WorldHeight
	{
		public const byte GROUND_LEVEL = 12;

		/// <summary>
		/// World units per height level.
		/// </summary>
		public float levelHeight = 0.5f;

		/// <summary>
		/// Set by every height change; the world reads and clears it to know when derived data
		/// (water, blocks) must be recomputed.
		/// </summary>
		public bool changed;

		private byte[] _heights;

		public WorldHeight(int size)
		{
			_heights = new byte[size * size];
			for (int i = 0; i < _heights.Length; i++)
			{
				_heights[i] = GROUND_LEVEL;
			}
		}

		public byte[] heights => _heights;

		public void SetHeightData(byte[] heights)
		{
			_heights = heights;
			changed = true;
		}

		public byte GetHeightTile(int tile)
		{
			return _heights[tile];
		}

		public void SetHeightTile(int tile, byte height)
		{
			_heights[tile] = height;
			changed = true;
		}

		public byte GetEdgeHeight(int edge)
		{
			return _heights[edge];
		}

		public void SetEdgeHeight(int edge, byte height)
		{
			_heights[edge] = height;
			changed = true;
		}

		public void SetEdgeHeight(int x, int y, byte height)
		{
			SetEdgeHeight(TileEdge.GetIndex(x, y), height);
		}

		/// <summary>
		/// Highest of the four corners of the tile whose first corner this edge is; corners past
		/// the world's edge repeat the last row and column.
		/// </summary>
		public byte GetEdgeMaxHeight(int edge)
		{
			GetCorners(edge, out byte h00, out byte h10, out byte h01, out byte h11);
			return (byte) Mathf.Max(Mathf.Max(h00, h10), Mathf.Max(h01, h11));
		}

		public void GetCorners(int tile, out byte h00, out byte h10, out byte h01, out byte h11)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			int x1 = Mathf.Min(x + 1, World.Size - 1);
			int y1 = Mathf.Min(y + 1, World.Size - 1);
			h00 = _heights[tile];
			h10 = _heights[Tile.GetIndex(x1, y)];
			h01 = _heights[Tile.GetIndex(x, y1)];
			h11 = _heights[Tile.GetIndex(x1, y1)];
		}

		/// <summary>
		/// The corner heights of a drawing region, (REGION_SIZE + 1) squared, row by row; corners
		/// past the world's edge repeat the last row and column.
		/// </summary>
		public void GetRegionHeights(int regionX, int regionY, byte[] result)
		{
			int side = WorldVisuals.REGION_SIZE + 1;
			for (int j = 0; j < side; j++)
			{
				for (int i = 0; i < side; i++)
				{
					int x = Mathf.Min(regionX * WorldVisuals.REGION_SIZE + i, World.Size - 1);
					int y = Mathf.Min(regionY * WorldVisuals.REGION_SIZE + j, World.Size - 1);
					result[j * side + i] = _heights[Tile.GetIndex(x, y)];
				}
			}
		}

		/// <summary>
		/// Past the world's last row, the last row's height, as GetCorners reads it.
		/// </summary>
		public float GetHeightFloatTile(int tile)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			return _heights[Tile.GetIndex(x, Mathf.Min(y, World.Size - 1))] * levelHeight;
		}

		public float GetAverageHeightFloatTile(int tile)
		{
			GetCorners(tile, out byte h00, out byte h10, out byte h01, out byte h11);
			return (h00 + h10 + h01 + h11) * 0.25f * levelHeight;
		}

		/// <summary>
		/// Block reasons that the shape of the terrain gives a tile.
		/// </summary>
		public BlockReason GetSlope(int tile)
		{
			GetCorners(tile, out byte h00, out byte h10, out byte h01, out byte h11);
			if (h00 == h10 && h00 == h01 && h00 == h11)
			{
				return BlockReason.None;
			}

			if (h00 == h10 && h01 == h11)
			{
				return h01 > h00 ? BlockReason.SlopeStoN : BlockReason.SlopeNtoS;
			}

			if (h00 == h01 && h10 == h11)
			{
				return h10 > h00 ? BlockReason.SlopeWtoE : BlockReason.SlopeEtoW;
			}

			return BlockReason.DiagonalSlope;
		}
	}
}
