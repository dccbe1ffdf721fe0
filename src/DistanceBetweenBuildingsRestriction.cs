/*
 * Rejects a placement when an existing building of a listed category lies closer than minDistance
 * to the target tile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/Restrictions/Distance Between Buildings")]
	public class DistanceBetweenBuildingsRestriction : BuildingPlacementRestriction
	{
		[GameDataObjectProperty]
		public List<BuildingCategory> categories;

		public int minDistance = 4;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			// Squared distances are compared, which avoids a square root; with minDistance 4, any
			// building at squared distance below 16 (for example 9) rejects the tile.
			int minDistanceSq = minDistance * minDistance;
			List<Building> buildingsList = ManagerBehaviour<BuildingManager>.instance.buildingsList;
			foreach (Building building in buildingsList)
			{
				// Buildings with a null category are not skipped, so they always count toward the
				// distance check.
				if ((building.category != null && !building.category.IsInAnyCategory(categories)) || Tile.DistanceSq(tile, building.tile) >= minDistanceSq)
				{
					continue;
				}
				return false;
			}
			return true;
		}
	}
}
