using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Founds a settlement in every region that the resources step gave a settlement type, named
	/// after its region, using the first settlement config that supports the type.
	/// </summary>
	public class SettlementsWGOperation : WGOperation
	{
		public RangedInt initialPopulation = new RangedInt(100, 300);

		public override WGResult Execute(WGBlackboard blackboard)
		{
			if (!blackboard.TryGetValue(ResourcesWGOperation.SETTLEMENT_TYPE_MAP_BLACKBOARD_ID, out Dictionary<Region, SettlementType> settlementTypes))
			{
				return WGResult.Success();
			}

			List<SettlementConfig> configs = GameData.instance.GetAssets<SettlementConfig>();
			foreach (Region region in ManagerBehaviour<RegionManager>.instance.regions)
			{
				if (!settlementTypes.TryGetValue(region, out SettlementType type) || !type)
				{
					continue;
				}

				SettlementConfig config = configs.Find(candidate => candidate.CanSpawnType(type));
				int population = Mathf.Max(1, initialPopulation.RandomInRange(true));
				ManagerBehaviour<SettlementManager>.instance.CreateSettlement(region.regionName, type, population, region, config);
			}

			return WGResult.Success();
		}
	}
}
