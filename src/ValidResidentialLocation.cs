/*
 * Requires every affected tile to pass the settlement's urban planner; owners that are not
 * settlements are not restricted, and an empty tile list passes.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Valid Residential Location", menuName = "Rise of Industry/Restrictions/Valid Residential Location")]
	public class ValidResidentialLocation : BuildingPlacementRestriction
	{
		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, System.Collections.Generic.List<int> affectedTiles)
		{
			SettlementBase settlementBase = owner as SettlementBase;
			if (!settlementBase)
			{
				return true;
			}
			foreach (int affectedTile in affectedTiles)
			{
				if (!settlementBase.urbanPlanner.ValidateTile(affectedTile))
				{
					return false;
				}
			}
			return true;
		}
	}
}
