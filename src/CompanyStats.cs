/*
 * Estimates what a company's regions are worth. Each region counts its permit cost plus what the
 * company paid for its own buildings there. Regions are summed only if their permit is owned by
 * this company, and the total is raised by the share of bundles held by competitors.
 */
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	public class CompanyStats : ActorComponent
	{
		public int ComputeRegionValue(Region region, float assetsValueMultiplier = 1f)
		{
			float permitCost = PermitManager.instance.GetPermitCost(region);

			float assetCost = 0f;
			foreach (Building building in actor.buildings)
			{
				if (building.region != region)
				{
					continue;
				}

				// Only buildings of this actor inside the region count, valued at the amount paid
				// to build them.
				assetCost += (float) building.paidToBuildAmount;
			}

			permitCost += assetCost * assetsValueMultiplier;
			return Mathf.RoundToInt(permitCost);
		}

		public int ComputeCompanyValue()
		{
			float regionsValue = ComputeRegionsValue();
			var shares = actor.Get<CompanySharesAgent>();
			// Example: with 10 bundles and 3 held by competitors, the multiplier is 1 + (1/10)*3 =
			// 1.3.
			float competitionShareMultiplier = 1f + 1f / shares.bundleCount * shares.CountBundlesOwnedByCompetition();
			competitionShareMultiplier = Mathf.Max(1f, competitionShareMultiplier);

			return Mathf.RoundToInt(regionsValue * competitionShareMultiplier);
		}

		/// <summary>
		/// For now includes all assets in regions owned by this company.
		/// </summary>
		public int ComputeRegionsValue()
		{
			float sum = 0f;

			foreach (Region region in RegionManager.instance.regions)
			{
				// Each region uses the default multiplier of 1 and is rounded before it is added.
				if (PermitManager.instance.GetPermitOwner(region) != actor)
				{
					continue;
				}

				sum += ComputeRegionValue(region);
			}

			return Mathf.RoundToInt(sum);
		}
	}
}
