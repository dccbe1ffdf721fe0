/*
 * Wraps an Auction for display. It keeps a bidder list of every AI player other than the local
 * one, rebuilt on each placed bid with that actor's current bid or none.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class AuctionViewModel
	{
		private Auction _auction;

		private Bid _startBid;

		public List<BidderViewModel> bidders = new List<BidderViewModel>();

		public string title => _auction.title;

		public string startBid => _auction.FormatBid(_startBid);

		public bool showAuctioneer => _auction.showAuctioneer;

		public string auctioner
		{
			get
			{
				if (!string.IsNullOrEmpty(_auction.auctioner.actorName))
				{
					return _auction.auctioner.actorName;
				}
				return "Unknown";
			}
		}

		public int remainingDays => _auction.remainingDays;

		public AuctionViewModel(Auction auction)
		{
			_auction = auction;
			// The starting amount is wrapped in a bid only so that FormatBid can render it in the
			// auction's own format.
			_startBid = _auction.bidController.CreateBid(Player.localPlayer, _auction.startBid);
			auction.onBidPlaced += OnBidPlaced;
			UpdateBids();
		}

		public void OnBidPlaced(Bid obj)
		{
			UpdateBids();
		}

		private void UpdateBids()
		{
			bidders.Clear();
			foreach (IActor item in ManagerBehaviour<ActorManager>.instance.actors)
			{
				if (!item.Equals(Player.localPlayer) && item is AiPlayer)
				{
					BidderViewModel bidderViewModel = new BidderViewModel(_auction, item);
					bidderViewModel.bid = _auction.GetBid(item);
					bidders.Add(bidderViewModel);
				}
			}
		}

		public void MoveToAuctioneer()
		{
			// Only settlement auctioneers have a place to look at; the camera animates to their
			// region's regional building.
			if (_auction.auctioner is Settlement settlement)
			{
				ManagerBehaviour<CameraManager>.instance.LookAt(settlement.region.regionalBuilding, LookAtMovementType.ANIMATED, 1f);
			}
		}
	}
}
