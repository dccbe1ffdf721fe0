/*
 * Display data for one bidder in an auction, reading the name, bid and highest-bid status live and
 * capturing the actor's colour once at construction.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
	[Serializable]
	public class BidderViewModel
	{
		private Auction _auction;

		public Bid bid { get; set; }

		public int id => actor.id;

		public IActor actor { get; }

		public string actorName
		{
			get
			{
				if (!string.IsNullOrEmpty(actor.actorName))
				{
					return actor.actorName;
				}
				// Falls back to the actor id, e.g. id 3 gives "AI Player 3".
				return "AI Player " + id;
			}
		}

		public string amountString
		{
			get
			{
				if (bid == null)
				{
					return "";
				}
				return _auction.FormatBid(bid);
			}
		}

		public bool hasBid => bid != null;

		public Color actorColor { get; private set; }

		public bool isHighesBid => actor.Equals(_auction.highestBid?.bidder);

		public BidderViewModel(Auction auction, IActor actor)
		{
			_auction = auction;
			this.actor = actor;
			actorColor = actor.color;
		}
	}
}
