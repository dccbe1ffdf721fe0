/*
 * Turns a region's tiles into border polylines on a vertex grid one wider than the world. Each
 * tile side facing a tile outside the region becomes an edge. AddBorderEdge merges the new edge
 * with chains in a shared static list until no end matches, then stores it. The finished chains
 * are copied into the region and the list is cleared, so the static list carries state for one
 * region at a time.
 */
using System.Collections.Generic;

namespace BelnoTor
{
	public class RegionBorderGenerator
	{
		private static readonly IList<RegionBorder> generatedBorders = new List<RegionBorder>();

		public static void GenerateBordersForRegion(WGRegionData region, float borderThickness)
		{
			// Clearing first means regenerating replaces the old borders instead of adding to
			// them.
			region.borders.Clear();
			region.borderTiles.Clear();

			GenerateBorders(region);
			
			foreach (RegionBorder border in generatedBorders)
			{
				region.borders.Add(border);
			}

			generatedBorders.Clear();
		}

		private static void GenerateBorders(WGRegionData region)
		{
			foreach (int tile in region.tiles)
			{
				// dir4[0] is up, dir4[1] is left, and so forth
				int up = Tile.dir4[0];
				int left = Tile.dir4[1];
				int right = Tile.dir4[3];
				int down = Tile.dir4[2];

				Tile.GetCoordinates(tile, out int x, out int y);
				// The row width is World.Size + 1 because a row of N tiles has N + 1 corners.
				int bottomLeftVertexIndex = y * (World.Size + 1) + x;

				bool hasBorder = false;
				if (!region.Contains(tile + up))
				{
					AddBorderEdge(bottomLeftVertexIndex + left, bottomLeftVertexIndex);
					hasBorder = true;
				}

				if (!region.Contains(tile + left))
				{
					AddBorderEdge(bottomLeftVertexIndex + left + down + 1, bottomLeftVertexIndex + left);
					hasBorder = true;
				}

				if (!region.Contains(tile + down))
				{
					AddBorderEdge(bottomLeftVertexIndex + down + 1, bottomLeftVertexIndex + down + 1 + left);
					hasBorder = true;
				}

				if (!region.Contains(tile + right))
				{
					AddBorderEdge(bottomLeftVertexIndex, bottomLeftVertexIndex + down + 1);
					hasBorder = true;
				}

				// Tiles with at least one side outside the region are also recorded as border
				// tiles.
				if (hasBorder)
				{
					region.borderTiles.Add(tile);
				}
			}
		}

		private static void AddBorderEdge(int fromVertexIndex, int toVertexIndex)
		{
			RegionBorder newBorder = new RegionBorder(fromVertexIndex, toVertexIndex);
			while (MergeWithExistingBorders(newBorder))
			{
				// Keep repeating as long there were merges with existing borders. 
				// Incase we merged with an existing border, we have to see whether we can merge the new bigger border 
				// with another existing border.
			}

			generatedBorders.Add(newBorder);
		}

		/// <summary>
		/// Uses the first border that merges. That border is removed because its vertices now live
		/// in the new border, which is then retried. For example, with [1,2] stored, adding [2,3]
		/// gives [1,2,3], and [1,2] is dropped.
		/// </summary>
		private static bool MergeWithExistingBorders(RegionBorder border)
		{
			for (int i = 0; i < generatedBorders.Count; i++)
			{
				RegionBorder otherBorder = generatedBorders[i];
				if (border.MergeWith(otherBorder))
				{
					generatedBorders.RemoveAt(i);
					return true;
				}
			}

			return false;
		}

	}
}
