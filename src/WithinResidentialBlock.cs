/*
 * Places buildings only where the owning settlement's urban planner can fit a block around them.
 * Owners that are not settlements always pass.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Within Residential Block", menuName = "Rise of Industry/Restrictions/Within Residential Block")]
	public class WithinResidentialBlock : BuildingPlacementRestriction
	{
		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			if (!(owner is SettlementBase settlement))
				return true;
			return settlement.urbanPlanner.CanPlaceBlockAroundBuilding(prefab, tile, rotation);
		}
	}
}
