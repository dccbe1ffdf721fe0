/*
 * Keeps two tag groups of a settlement's buildings apart. A prefab tagged from groupA is checked
 * against the settlement's buildings tagged from groupB, and a prefab tagged from groupB is
 * checked against groupA. The distance comes from distanceFormula, rounded to an integer. Owners
 * that are not settlements are not restricted.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/Restrictions/Distance To Settlement Buildings")]
	public class DistanceToSettlementBuildingsRestriction : BuildingPlacementRestriction
	{
		[GameDataObjectProperty(typeof(BuildingTag))]
		public List<BuildingTag> groupA;

		[GameDataObjectProperty(typeof(BuildingTag))]
		public List<BuildingTag> groupB;

		public int distance;

		[GameDataObjectProperty(typeof(Formula))]
		public Formula distanceFormula;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			SettlementBase settlement = owner as SettlementBase;
			if (!settlement)
			{
				return true;
			}
			// groupA is tested first, so a prefab carrying tags from both groups is checked only
			// against groupB.
			if (prefab.HasAnyTag(groupA))
			{
				return EnforceDistance(tile, settlement, groupB);
			}
			if (prefab.HasAnyTag(groupB))
			{
				return EnforceDistance(tile, settlement, groupA);
			}
			return true;
		}

		private bool EnforceDistance(int tile, SettlementBase settlement, List<BuildingTag> tags)
		{
			Tile.GetCoordinates(tile, out var x, out var y);
			// The read lock is held while the filtered building collections are enumerated; the
			// finally block releases it even on an early return.
			settlement.buildings.EnterReadLock();
			try
			{
				foreach (BuildingTag tag in tags)
				{
					IEnumerable<Building> buildings = settlement.buildings.Filter(tag);
					foreach (Building item in buildings)
					{
						if (!EnforceDistance(x, y, item))
						{
							return false;
						}
					}
				}
			}
			finally
			{
				settlement.buildings.ExitReadLock();
			}
			return true;
		}

		private bool EnforceDistance(int x, int y, Building building)
		{
			Tile.GetCoordinates(building.tile, out var x2, out var y2);
			SettlementDistanceRestrictionArguments arguments = new SettlementDistanceRestrictionArguments(x, y, x2, y2);
			// The formula result is rounded and must be at least distance; for example, 4.6 rounds
			// to 5 and passes when distance is 5.
			return Mathf.RoundToInt((float)distanceFormula.Evaluate(arguments)) >= distance;
		}
	}
}
