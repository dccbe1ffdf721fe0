/*
 * Caps how many buildings of this prefab an owner may have, either in total or in each region the
 * placement touches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Limited Amount", menuName = "Rise of Industry/Restrictions/Limited Amount")]
	public class LimitedAmountRestriction : BuildingPlacementRestriction
	{
		public int maxAmount;

		public bool perRegion;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			bool result;
			if (perRegion)
			{
				// Duplicate regions are merged by the pooled set, which is returned to the pool
				// after use.
				HashSet<Region> hashSet = HashSetPool<Region>.Get();
				foreach (int affectedTile in affectedTiles)
				{
					hashSet.Add(ManagerBehaviour<RegionManager>.instance.GetRegionByTile(affectedTile));
				}
				result = ValidateRegions(hashSet, owner, prefab);
				HashSetPool<Region>.Return(hashSet);
			}
			else
			{
				// For example, with maxAmount 3, an owner who already has 3 is rejected.
				result = owner.buildings.Count(prefab) < maxAmount;
			}
			return result;
		}

		private bool ValidateRegions(HashSet<Region> regions, IActor owner, Building prefab)
		{
			foreach (Region region in regions)
			{
				int countInRegion = 0;
				foreach (Building building in owner.buildings.Filter(prefab))
				{
					// The count stops as soon as it reaches maxAmount; with maxAmount 2 and two
					// existing buildings in the region, the second one triggers rejection.
					if (building.region == region && ++countInRegion >= maxAmount)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
