/*
 * Info panel for permit auctions, showing and focusing only the first region of the reward;
 * Initialize must run first.
 */
using UnityEngine;

namespace BelnoTor
{
	public class PermitAuctionInfoUI : AuctionInfoUI
	{
		private Auction _auction;

		private AssetsAuctionReward _permitReward;

		public string regionName => _permitReward.regions[0].regionName;

		public override void Initialize(Auction auction)
		{
			_auction = auction;
			_permitReward = auction.reward as AssetsAuctionReward;
		}

		public void MoveCameraToSettlement()
		{
			// The camera moves only when that region has a regional building.
			if (_permitReward.regions[0].regionalBuilding)
			{
				ManagerBehaviour<CameraManager>.instance.LookAt(_permitReward.regions[0].regionalBuilding, LookAtMovementType.ANIMATED, 1f);
			}
		}
	}
}
