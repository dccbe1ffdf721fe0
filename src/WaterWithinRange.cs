/*
 * Placement rules for buildings. WaterWithinRange allows a placement when a water tile lies within
 * a square of the given range around the chosen tile. WithinOwnerRange requires every affected
 * tile to be within range of the hub.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Water Within Range", menuName = "Rise of Industry/Restrictions/Water Within Range")]
	public class WaterWithinRange : BuildingPlacementRestriction
	{
		[FormerlySerializedAs("_range")]
		public int range = 20;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			Tile.GetCoordinates(tile, out int cx, out int cy);

			// Square rings are scanned from the outermost (r = range) inward to r = 1, so the
			// chosen tile itself is never checked. The first water tile found ends the search.
			for (int r = range; r > 0; r--)
			{
				int minX = cx - r;
				int maxX = cx + r;
				int minY = cy - r;
				int maxY = cy + r;

				// Each ring is walked once: the full row at maxY, the column at maxX without
				// corners, the full row at minY, then the column at minX without corners. For r =
				// 1 around (5,5) that is (4..6,6), (6,5), (6..4,4), (4,5): 8 tiles.
				for (int x = minX; x <= maxX; x++)
					if (IsValidTileWithWater(x, maxY))
						return true;
				for (int y = maxY - 1; y > minY; y--)
					if (IsValidTileWithWater(maxX, y))
						return true;
				for (int x = maxX; x >= minX; x--)
					if (IsValidTileWithWater(x, minY))
						return true;
				for (int y = minY + 1; y < maxY; y++)
					if (IsValidTileWithWater(minX, y))
						return true;
			}

			return false;
		}

		private bool IsValidTileWithWater(int x, int y)
		{
			// Tiles outside the world bounds count as having no water, so rings past the map edge
			// are handled without extra checks.
			return x >= 0 && x < World.Size && y >= 0 && y < World.Size && World.Water.IsWater(Tile.GetIndex(x, y));
		}
	}

	[CreateAssetMenu(fileName = "Within Owner Range", menuName = "Rise of Industry/Restrictions/Within Owner Range")]
	public class WithinOwnerRange : BuildingPlacementRestriction
	{
		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			// A hub already placed takes priority over a hub prefab set in the context. With
			// neither, the restriction passes.
			Building hubPrefab = context.hub != null ? context.hub.prefab : context.hubPrefab;
			if (hubPrefab == null) {
				return true;
			}
			ModuleOwner moduleOwner = hubPrefab.moduleOwner;
			int hubTile = context.hub != null ? context.hub.tile : context.hubTile;
			foreach (int tile2 in affectedTiles) {
				if (!moduleOwner.IsWithinRange(hubTile, tile2)) {
					return false;
				}
			}
			return true;
		}
	}
}
