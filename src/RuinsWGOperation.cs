using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Picks where ruins lie: a share of the regions, each with a number of ruin blocks on random
	/// dry, non-border tiles. The block centres go on the blackboard, where resource spawning keeps
	/// its distance from them. The indices select the share and the block count.
	/// </summary>
	public class RuinsWGOperation : WGOperation
	{
		public const string RUIN_CENTERS_BLACKBOARD_ID = "RUIN_CENTERS_BLACKBOARD_ID";

		public float[] ruinRegionRatios = { 0.1f, 0.2f, 0.3f };
		public int[] blockNumbers = { 1, 2, 3 };

		public int ruinRegionRatioIndex = 1;
		public int blockNumberIndex = 1;

		public override WGResult Execute(WGBlackboard blackboard)
		{
			System.Random random = world.deterministicRandom;
			List<Region> regions = ManagerBehaviour<RegionManager>.instance.regions.ToList();
			float ratio = ruinRegionRatios[Mathf.Clamp(ruinRegionRatioIndex, 0, ruinRegionRatios.Length - 1)];
			int blocks = blockNumbers[Mathf.Clamp(blockNumberIndex, 0, blockNumbers.Length - 1)];
			int regionCount = Mathf.RoundToInt(regions.Count * ratio);

			List<int> ruinCenters = new List<int>();
			for (int i = 0; i < regionCount && regions.Count > 0; i++)
			{
				Region region = regions[random.Next(regions.Count)];
				regions.Remove(region);

				List<int> candidates = region.tiles.Where(t => !Tile.IsBorder(t) && !world.water.IsWater(t)).ToList();
				for (int b = 0; b < blocks && candidates.Count > 0; b++)
				{
					int tile = candidates[random.Next(candidates.Count)];
					candidates.Remove(tile);
					ruinCenters.Add(tile);
				}
			}

			blackboard[RUIN_CENTERS_BLACKBOARD_ID] = ruinCenters;
			return WGResult.Success();
		}
	}
}
