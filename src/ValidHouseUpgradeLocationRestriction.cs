/*
 * Checks that a settlement house upgrade replaces existing buildings correctly. Every affected
 * tile must be free of the listed terrain blocks. Every occupied affected tile must hold a
 * building that the owner may build over and whose house tier is lower than the settlement's
 * current tier. At least one building must be replaced, and when replaceWholeBuildingsOnly is set,
 * every tile of each replaced building must be covered. Pooled collections are returned on every
 * exit path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/Restrictions/Valid House Upgrade Location")]
	public class ValidHouseUpgradeLocationRestriction : BuildingPlacementRestriction
	{
		[GameDataObjectProperty(typeof(BuildingTag))]
		public List<BuildingTag> tags;

		[GameDataObjectProperty(typeof(BuildingCategory))]
		public List<BuildingCategory> categories;

		public bool replaceWholeBuildingsOnly = true;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			SettlementTier tier = (owner as SettlementBase).tier;
			HashSet<Building> hashSet = HashSetPool<Building>.Get();
			foreach (int affectedTile in affectedTiles)
			{
				// Any one of these terrain block reasons on a single tile rejects the placement.
				if (World.Block.IsBlocked(affectedTile, BlockReason.Water | BlockReason.DiagonalSlope | BlockReason.ResourceNode | BlockReason.GroundLayer | BlockReason.GroundLayer2 | BlockReason.SlopeStoN | BlockReason.SlopeEtoW | BlockReason.SlopeNtoS | BlockReason.SlopeWtoE))
				{
					HashSetPool<Building>.Return(hashSet);
					return false;
				}
				if (!CanBuildOver(owner, affectedTile, out var building))
				{
					HashSetPool<Building>.Return(hashSet);
					return false;
				}
				if (building != null)
				{
					SettlementTier houseTier = building.house?.tier;
					// The new tier must be strictly higher: tier id 3 may replace a house of tier
					// 2, but not one of tier 2 when the settlement is itself at tier 2; a building
					// with no house tier is not limited by this check.
					if (houseTier && tier.tierId <= houseTier.tierId)
					{
						HashSetPool<Building>.Return(hashSet);
						return false;
					}
					hashSet.Add(building);
				}
			}
			// An upgrade that covers only empty tiles is rejected.
			if (hashSet.Count == 0)
			{
				HashSetPool<Building>.Return(hashSet);
				return false;
			}
			if (replaceWholeBuildingsOnly)
			{
				List<int> list = ListPool<int>.Get();
				foreach (Building replacedBuilding in hashSet)
				{
					list.Clear();
					replacedBuilding.topology.GetAffectedTiles(list);
					foreach (int replacedTile in list)
					{
						// A replaced building that would be left partly outside the new footprint
						// rejects the placement.
						if (!affectedTiles.Contains(replacedTile))
						{
							ListPool<int>.Return(list);
							HashSetPool<Building>.Return(hashSet);
							return false;
						}
					}
				}
				ListPool<int>.Return(list);
			}
			HashSetPool<Building>.Return(hashSet);
			return true;
		}

		private bool CanBuildOver(IActor owner, Building building)
		{
			// Only the owner's own buildings can be replaced, and only those carrying a listed tag
			// or belonging to a listed category.
			if (owner == building.GetOwner())
			{
				if (building.HasAnyTag(tags))
				{
					return true;
				}
				foreach (BuildingCategory category in categories)
				{
					if (building.category.IsInCategory(category))
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool CanBuildOver(IActor owner, int tile, out Building building)
		{
			if (ManagerBehaviour<BuildingManager>.instance.TryGetBuilding(tile, out building))
			{
				return CanBuildOver(owner, building);
			}
			// An empty tile is allowed, and building is returned as null.
			return true;
		}
	}
}
