/*
 * During a campaign, requires the local player's headquarters to go in a region that the campaign
 * controller reports as having the needed resources. Outside a campaign, and for other owners,
 * there is no restriction. A tile with no region is rejected.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/Restrictions/Assistant Player Headquarters Resources")]
	public class PlaceHeadquartersInRegionWithResourceRestriction : BuildingPlacementRestriction
	{
		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, System.Collections.Generic.List<int> affectedTiles)
		{
			if (ManagerBehaviour<Campaign.CampaignController>.instance == null)
			{
				return true;
			}
			if (owner != Player.localPlayer)
			{
				return true;
			}
			// A tile outside every region cannot take the headquarters.
			Region regionByTile = ManagerBehaviour<RegionManager>.instance.GetRegionByTile(tile);
			if (regionByTile == null)
			{
				return false;
			}
			if (ManagerBehaviour<Campaign.CampaignController>.instance && !ManagerBehaviour<Campaign.CampaignController>.instance.RegionHasNeededResourcesForHeadquarters(regionByTile))
			{
				return false;
			}
			return true;
		}
	}
}
