/*
 * Restricts settlement buildings to a band of distances from the centre of the settlement's
 * region, measured by distanceFormula and rounded to an integer. Owners that are not settlements
 * are not restricted.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Settlement Distance", menuName = "Rise of Industry/Restrictions/Settlement Distance")]
	public class SettlementDistanceRestriction : BuildingPlacementRestriction
	{
		[FormerlySerializedAs("_minDistance")]
		public int minDistance;

		[FormerlySerializedAs("_maxDistance")]
		public int maxDistance = int.MaxValue;

		[GameDataObjectProperty(typeof(Formula))]
		public Formula distanceFormula;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, System.Collections.Generic.List<int> affectedTiles)
		{
			SettlementBase settlementBase = owner as SettlementBase;
			if (!settlementBase)
			{
				return true;
			}
			Tile.GetCoordinates(tile, out var x, out var y);
			Tile.GetCoordinates(settlementBase.region.center, out var x2, out var y2);
			SettlementDistanceRestrictionArguments arguments = new SettlementDistanceRestrictionArguments(x, y, x2, y2);
			// For example, a formula result of 2.4 rounds to 2, which fails when minDistance is 3;
			// both bounds are inclusive.
			int distance = Mathf.RoundToInt((float)distanceFormula.Evaluate(arguments));
			if (distance < minDistance || distance > maxDistance)
			{
				return false;
			}
			return true;
		}
	}
}
