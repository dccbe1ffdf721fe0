using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Buildings and the permits of regions, handed to the auction's winner.
	/// </summary>
	[SavegameSpecialSerialized]
	public class AssetsAuctionReward : IAuctionReward
	{
		[SavegameSerialized]
		public List<Building> buildings = new List<Building>();

		[SavegameSerialized]
		public List<Region> regions = new List<Region>();

		[SavegameSerialized(isGameDataEntity = true)]
		public PermitType permitType;

		public void ClaimReward(IActor actor)
		{
			foreach (Region region in regions)
			{
				PermitManager.instance.GrantPermitToActor(region, permitType, actor);
			}

			foreach (Building building in buildings)
			{
				if (building)
				{
					building.ChangeOwner(actor);
				}
			}
		}

		/// <summary>
		/// Nobody won: the regions can't be put up for auction again until their cooldown passes.
		/// </summary>
		public void ResetReward()
		{
			foreach (Region region in regions)
			{
				region.permitAuctionCooldown = PermitManager.instance.permitAuctionCooldown;
			}
		}

		public Component GetContext()
		{
			if (regions.Count > 0 && regions[0].regionalBuilding)
			{
				return regions[0].regionalBuilding;
			}
			return buildings.FirstOrDefault((Building b) => b);
		}

		/// <summary>
		/// Buildings demolished while the auction runs are no longer part of the reward.
		/// </summary>
		public void Serialize()
		{
			buildings.RemoveAll((Building b) => !b);
		}

		public void Deserialize()
		{
			buildings.RemoveAll((Building b) => !b);
			regions.RemoveAll((Region r) => !r);
		}

		public override string ToString()
		{
			return string.Join(", ", regions.Select((Region r) => r.regionName));
		}
	}
}
