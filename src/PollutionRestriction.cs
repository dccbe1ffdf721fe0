/*
 * Allows placement only where the pollution at the target tile is at or below maxPollution; a
 * value exactly equal to the maximum passes.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/Restrictions/Pollution")]
	public class PollutionRestriction : BuildingPlacementRestriction
	{
		public float maxPollution;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, System.Collections.Generic.List<int> affectedTiles)
		{
			return ManagerBehaviour<PollutionManager>.instance.GetPollution(tile) <= maxPollution;
		}
	}
}
