using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Terrain heights are kept on tile corners; the corner at a tile's own coordinates carries
	/// the tile's index, so edge and tile indices coincide.
	/// </summary>
	public static class TileEdge
	{
		public static int GetIndex(int x, int y)
		{
			return Tile.GetIndex(x, y);
		}

		public static int GetIndex(Int2 coordinates)
		{
			return Tile.GetIndex(coordinates);
		}

		public static int GetIndex(int tile)
		{
			return tile;
		}

		public static void GetCoordinates(int edge, out int x, out int y)
		{
			Tile.GetCoordinates(edge, out x, out y);
		}

		/// <summary>
		/// The corner in world space: half a tile before the tile's centre on both axes, at the
		/// corner's height.
		/// </summary>
		public static Vector3 GetWorldspace(int edge)
		{
			GetCoordinates(edge, out int x, out int y);
			return new Vector3(x - 0.5f, World.Height.GetEdgeHeight(edge) * World.Height.levelHeight, y - 0.5f);
		}

		/// <summary>
		/// The four corners of the tile that lie in the world.
		/// </summary>
		public static void GetTileEdges(int tile, List<int> result)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			for (int dy = 0; dy <= 1; dy++)
			{
				for (int dx = 0; dx <= 1; dx++)
				{
					if (Tile.IsValid(x + dx, y + dy))
					{
						result.Add(GetIndex(x + dx, y + dy));
					}
				}
			}
		}

		/// <summary>
		/// The tile's corners named as seen with North up the screen diagonal: north is the
		/// corner at x + 1, y + 1, south the tile's own corner. Corners past the world's edge
		/// repeat the last row and column.
		/// </summary>
		public static void GetTileEdges(int tile, out int northEdge, out int westEdge, out int southEdge, out int eastEdge)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			int x1 = Mathf.Min(x + 1, World.Size - 1);
			int y1 = Mathf.Min(y + 1, World.Size - 1);
			northEdge = GetIndex(x1, y1);
			westEdge = GetIndex(x, y1);
			southEdge = GetIndex(x, y);
			eastEdge = GetIndex(x1, y);
		}

		/// <summary>
		/// Every corner of the rectangle the two corners span.
		/// </summary>
		public static void GetAllEdgesRect(int edge1, int edge2, List<int> result)
		{
			GetCoordinates(edge1, out int x1, out int y1);
			GetCoordinates(edge2, out int x2, out int y2);
			for (int y = Mathf.Min(y1, y2); y <= Mathf.Max(y1, y2); y++)
			{
				for (int x = Mathf.Min(x1, x2); x <= Mathf.Max(x1, x2); x++)
				{
					result.Add(GetIndex(x, y));
				}
			}
		}

		/// <summary>
		/// The tiles that share the corner.
		/// </summary>
		public static void GetTilesOnEdge(int edge, ICollection<int> result)
		{
			GetCoordinates(edge, out int x, out int y);
			for (int dy = -1; dy <= 0; dy++)
			{
				for (int dx = -1; dx <= 0; dx++)
				{
					if (Tile.IsValid(x + dx, y + dy))
					{
						result.Add(Tile.GetIndex(x + dx, y + dy));
					}
				}
			}
		}
	}
}
