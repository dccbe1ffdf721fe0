/*
 * Requires non-settlement owners to hold the building's permit for every region its tiles reach.
 * Without the permit, a limited number of buildings per region may still be allowed by the
 * category. The required permit type and the limit-exceeded flag are set during ValidatePlacement
 * and read by GetValidationError, so the error should be fetched after a validation. Connection
 * tiles, untagged affected tiles and each listed tag's affected tiles are checked in turn, each
 * group reduced to its distinct regions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Owns Permit", menuName = "Rise of Industry/Restrictions/Owns Permit")]
	public class OwnsPermitRestriction : BuildingPlacementRestriction
	{
		[FormerlySerializedAs("_validateConnectionTiles")]
		public bool validateConnectionTiles = true;

		[FormerlySerializedAs("_validateAffectedTilesWithNoTag")]
		public bool validateAffectedTilesWithNoTag = true;

		/// <summary>
		/// Each listed tag's affected tiles are checked as a separate group.
		/// </summary>
		[FormerlySerializedAs("_validateAffectedTilesWithTags")]
		public string[] validateAffectedTilesWithTags;

		[FormerlySerializedAs("validationErrorCountLimit")]
		[TextArea]
		public string limitExceededValidationError;

		/// <summary>
		/// When set, owners holding no permit of the required type are not restricted at all.
		/// </summary>
		public bool ignoreIfNoPermitsOwned;

		private List<int> _tilesToValidate = new List<int>();

		private PermitType _requiredPermitType;

		/// <summary>
		/// Selects the limit message over the permit message in GetValidationError.
		/// </summary>
		private bool _limitExceeded;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			if (owner is SettlementBase)
			{
				return true;
			}
			// The flag is cleared on each non-settlement validation so an earlier result cannot
			// carry over.
			_limitExceeded = false;
			BuildingTopology topology = prefab.topology;
			BuildingCategory buildingCategory = prefab.category as BuildingCategory;
			// The prefab's own permit takes precedence over its category's; if neither gives one,
			// placement is allowed.
			_requiredPermitType = prefab.buildPermit ?? buildingCategory?.GetRequiredPermit();
			if (!_requiredPermitType)
			{
				return true;
			}
			if (ignoreIfNoPermitsOwned && !ManagerBehaviour<PermitManager>.instance.HasAnyPermits(owner, _requiredPermitType))
			{
				return true;
			}
			if (validateConnectionTiles && !ValidateConnectionTiles(owner, prefab, tile, rotation, topology, _requiredPermitType))
			{
				return false;
			}
			if (!ValidateAffectedTiles(owner, prefab, tile, rotation, topology, _requiredPermitType))
			{
				return false;
			}
			return true;
		}

		private bool ValidateConnectionTiles(IActor owner, Building prefab, int tile, Direction rotation, BuildingTopology topology, PermitType requiredPermit)
		{
			_tilesToValidate.Clear();
			topology.GetConnectionTiles(_tilesToValidate, tile, rotation);
			return ValidateTiles(_tilesToValidate, owner, prefab, requiredPermit);
		}

		private bool ValidateAffectedTiles(IActor owner, Building prefab, int tile, Direction rotation, BuildingTopology topology, PermitType requiredPermit)
		{
			if (validateAffectedTilesWithNoTag)
			{
				_tilesToValidate.Clear();
				topology.GetAffectedTilesWithNoTag(tile, rotation, _tilesToValidate);
				if (!ValidateTiles(_tilesToValidate, owner, prefab, requiredPermit))
				{
					return false;
				}
			}
			foreach (string tag in validateAffectedTilesWithTags)
			{
				_tilesToValidate.Clear();
				topology.GetAffectedTilesWithTag(tile, rotation, tag, _tilesToValidate);
				if (!ValidateTiles(_tilesToValidate, owner, prefab, requiredPermit))
				{
					return false;
				}
			}
			return true;
		}

		public bool ValidateTiles(List<int> tiles, IActor owner, Building prefab, PermitType requiredPermit)
		{
			// Tiles are reduced to distinct regions so that each region is checked once.
			HashSet<Region> hashSet = HashSetPool<Region>.Get();
			foreach (int tile in tiles)
			{
				hashSet.Add(ManagerBehaviour<RegionManager>.instance.GetRegionByTile(tile));
			}
			bool result = ValidateRegions(hashSet, owner, prefab, requiredPermit);
			HashSetPool<Region>.Return(hashSet);
			return result;
		}

		public bool ValidateRegions(HashSet<Region> regions, IActor owner, Building prefab, PermitType requiredPermit)
		{
			foreach (Region region in regions)
			{
				if (ManagerBehaviour<PermitManager>.instance.OwnsPermitForRegion(owner, region, requiredPermit))
				{
					continue;
				}
				// Without a permit, a prefab whose category is not a BuildingCategory is rejected
				// outright.
				if (!(prefab.category is BuildingCategory buildingCategory))
				{
					return false;
				}
				// An allowance of zero means the permit is strictly required.
				if (buildingCategory.allowedWithoutPermit == 0)
				{
					return false;
				}
				int countInRegion = 0;
				foreach (Building building in owner.buildings.Filter(prefab))
				{
					// For example, with allowedWithoutPermit 2 and two of this prefab already in
					// the region, the count reaches 2 and placement fails with the limit message.
					if (building.region == region && ++countInRegion >= buildingCategory.allowedWithoutPermit)
					{
						_limitExceeded = buildingCategory.allowedWithoutPermit > 0;
						return false;
					}
				}
			}
			return true;
		}

		public override string GetValidationError()
		{
			try
			{
				// The permit message is formatted with the required permit's display name; if
				// formatting throws, the base message is used.
				return _limitExceeded ? limitExceededValidationError : string.Format(validationError, _requiredPermitType.displayName);
			}
			catch
			{
				return base.GetValidationError();
			}
		}
	}
}
