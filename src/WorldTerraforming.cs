using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Changes terrain heights. An operation sets the chosen corners and lets the ground around
	/// them slope by at most one level per corner, so no cliffs appear.
	/// </summary>
	public class WorldTerraforming
	{
		private readonly World _world;

		public WorldTerraforming(World world)
		{
			_world = world;
		}

		/// <summary>
		/// Works out the new height of every corner the operation changes and the drawing regions
		/// they lie in. FLATTEN brings the corners to height; OFFSET raises (or lowers) each by
		/// height. False when a corner would leave the byte range of heights.
		/// </summary>
		public bool PrepareTerraformingOperation(List<int> edges, int height, TerraformingMode mode, Dictionary<int, byte> modifiedEdges, List<int> modifiedRegions)
		{
			WorldHeight worldHeight = _world.height;
			Queue<int> open = new Queue<int>();
			foreach (int edge in edges)
			{
				int target = mode == TerraformingMode.FLATTEN ? height : worldHeight.GetEdgeHeight(edge) + height;
				if (target < byte.MinValue || target > byte.MaxValue)
				{
					return false;
				}
				modifiedEdges[edge] = (byte)target;
				if (target != worldHeight.GetEdgeHeight(edge))
				{
					open.Enqueue(edge);
				}
			}
			// Neighbouring corners of the changed ones follow so that they differ by one level at most.
			while (open.Count > 0)
			{
				int edge = open.Dequeue();
				int edgeHeight = modifiedEdges[edge];
				TileEdge.GetCoordinates(edge, out int x, out int y);
				for (int d = 0; d < 8; d++)
				{
					int nx = x + Tile.dirX[d];
					int ny = y + Tile.dirY[d];
					if (!Tile.IsValid(nx, ny))
					{
						continue;
					}
					int neighbour = TileEdge.GetIndex(nx, ny);
					byte neighbourHeight;
					if (!modifiedEdges.TryGetValue(neighbour, out neighbourHeight))
					{
						neighbourHeight = worldHeight.GetEdgeHeight(neighbour);
					}
					int clamped = Mathf.Clamp(neighbourHeight, edgeHeight - 1, edgeHeight + 1);
					if (clamped != neighbourHeight)
					{
						modifiedEdges[neighbour] = (byte)clamped;
						open.Enqueue(neighbour);
					}
				}
			}
			List<int> unchanged = ListPool<int>.Get();
			foreach (KeyValuePair<int, byte> pair in modifiedEdges)
			{
				if (pair.Value == worldHeight.GetEdgeHeight(pair.Key))
				{
					unchanged.Add(pair.Key);
				}
			}
			foreach (int edge in unchanged)
			{
				modifiedEdges.Remove(edge);
			}
			ListPool<int>.Return(unchanged);
			foreach (int edge in modifiedEdges.Keys)
			{
				AddRegions(edge, modifiedRegions);
			}
			return true;
		}

		/// <summary>
		/// Applies the new corner heights, then recomputes water and the tiles around the corners.
		/// </summary>
		public void Terraform(Dictionary<int, byte> modifiedEdges)
		{
			HashSet<int> tiles = HashSetPool<int>.Get();
			foreach (KeyValuePair<int, byte> pair in modifiedEdges)
			{
				_world.height.SetEdgeHeight(pair.Key, pair.Value);
				TileEdge.GetTilesOnEdge(pair.Key, tiles);
			}
			_world.water.UpdateFromHeight(_world.height);
			foreach (int tile in tiles)
			{
				_world.UpdateTile(tile, WorldUpdateMask.ALL);
			}
			HashSetPool<int>.Return(tiles);
		}

		/// <summary>
		/// Writes the new corner heights into the regional height arrays (by region index) they
		/// fall into.
		/// </summary>
		public void TerraformPreview(Dictionary<int, byte[]> regionHeights, Dictionary<int, byte> modifiedEdges)
		{
			int side = WorldVisuals.REGION_SIZE + 1;
			foreach (KeyValuePair<int, byte[]> region in regionHeights)
			{
				Tile.GetRegionCoordinates(region.Key, out int regionX, out int regionY);
				foreach (KeyValuePair<int, byte> pair in modifiedEdges)
				{
					TileEdge.GetCoordinates(pair.Key, out int x, out int y);
					int i = x - regionX * WorldVisuals.REGION_SIZE;
					int j = y - regionY * WorldVisuals.REGION_SIZE;
					if (i >= 0 && i < side && j >= 0 && j < side)
					{
						region.Value[j * side + i] = pair.Value;
					}
				}
			}
		}

		/// <summary>
		/// A corner on a region border belongs to the regions on both sides.
		/// </summary>
		private static void AddRegions(int edge, List<int> regions)
		{
			TileEdge.GetCoordinates(edge, out int x, out int y);
			int perRow = WorldVisuals.GetRegionsPerRow();
			for (int regionY = (y - 1) / WorldVisuals.REGION_SIZE; regionY <= y / WorldVisuals.REGION_SIZE; regionY++)
			{
				for (int regionX = (x - 1) / WorldVisuals.REGION_SIZE; regionX <= x / WorldVisuals.REGION_SIZE; regionX++)
				{
					if (regionX < 0 || regionY < 0 || regionX >= perRow || regionY >= perRow)
					{
						continue;
					}
					int region = regionY * perRow + regionX;
					if (!regions.Contains(region))
					{
						regions.Add(region);
					}
				}
			}
		}
	}
}
