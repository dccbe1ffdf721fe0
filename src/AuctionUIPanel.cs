/*
 * Shows the running auction to the local player. Once the world is ready it listens for auctions
 * starting and ending; on start it builds a view model and the auction's info prefab, and on each
 * bid it refreshes the bid delta and plays a sound. On end it tears the info down, hides the panel
 * and reports a win or loss. The panel can be hidden during an auction and reopened with Open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	public class AuctionUIPanel : ManagerBehaviour<AuctionUIPanel>, IWorldReadyListener
	{
		private IAuctionsAgent playerAgent;

		public GameObject panel;

		private Bid _bidDelta;

		public Transform customAuctionInfo;

		public AuctionViewModel currentAuction;

		public AudioEvent playerBidAudioEvent;

		public AudioEvent aiBidAudioEvent;

		public AudioEvent auctionEndAiWinAudioEvent;

		public AudioEvent auctionEndPlayerWinAudioEvent;

		public AudioEvent auctionStartAudioEvent;

		public NotificationSpecification winAlertNotification;

		public NotificationSpecification loseAlertNotification;

		/// <summary>
		/// Sign shown before the delta: "+" for ASCENDING bids, "-" for any other bid type.
		/// </summary>
		private string deltaBidSign
		{
			get
			{
				if (!(playerAgent.currentAuction.bidController.bidType == BidController.BidType.ASCENDING))
				{
					return "-";
				}
				return "+";
			}
		}

		public string playerBid
		{
			get
			{
				if (!playerAgent.hasBid)
				{
					return "0";
				}
				return playerAgent.currentAuction?.FormatBid(playerAgent.lastBid);
			}
		}

		public string playerName => Player.localPlayer.actorName;

		public Color playerColor => Player.localPlayer.color;

		public string bidAmount
		{
			get
			{
				Auction currentAuction = playerAgent.currentAuction;
				if (!isHighest)
				{
					// When not highest, show the step to the next bid, prefixed by a sign only
					// once the player has bid; when highest, show the player's own standing bid.
					return ((!playerAgent.hasBid) ? string.Empty : deltaBidSign) + currentAuction.FormatBid(_bidDelta);
				}
				return currentAuction.FormatBid(playerAgent.lastBid);
			}
		}

		public bool isHighest => Player.localPlayer.Equals(playerAgent.currentAuction.highestBid?.bidder);

		public bool canBid => playerAgent.CanBid();

		public bool isHidden => !panel.activeInHierarchy;

		public bool isHiddenAndHasAuction => isHidden && currentAuction != null;

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			ManagerBehaviour<AuctionsManager>.instance.onAuctionStarted += AuctionStarted;
			ManagerBehaviour<AuctionsManager>.instance.onAuctionEnded += AuctionEnded;
			playerAgent = Player.localPlayer.Get<AuctionsAgent>();
		}

		public void MakeBid()
		{
			// The != true check treats a missing auction or a missing highest bid as allowed, so
			// only an existing highest bid by the local player blocks bidding.
			if (ManagerBehaviour<AuctionsManager>.instance.currentAuction?.highestBid?.bidder?.Equals(Player.localPlayer) != true && playerAgent.CanBid())
			{
				playerAgent.MakeBid();
				UpdateBidDelta();
			}
		}

		private void AuctionEnded(Auction auction)
		{
			currentAuction = null;
			auction.onBidPlaced -= OnBidPlaced;
			// Per-auction info UI is instantiated under this container on start, so it is emptied
			// here.
			foreach (Transform child in customAuctionInfo)
			{
				Object.Destroy(child.gameObject);
			}
			panel.SetActive(false);
			Bid highestBid = auction.highestBid;
			// An auction that ends with no bid plays no sound and sends no notification.
			if (highestBid != null)
			{
				if (highestBid.bidder == Player.localPlayer)
				{
					SoundManager.instance.PlayOneShot(auctionEndPlayerWinAudioEvent, null, GameOptions.soundEffectsValue, 0);
					ManagerBehaviour<NotificationManager>.instance.AddNotification(winAlertNotification, auction.reward.GetContext(), auction.definition.title);
				}
				else
				{
					SoundManager.instance.PlayOneShot(auctionEndAiWinAudioEvent, null, GameOptions.soundEffectsValue, 0);
					// A loss notice goes out only if the local player placed a bid in this
					// auction.
					if (auction.bids.Any((Bid b) => b.bidder == Player.localPlayer))
					{
						ManagerBehaviour<NotificationManager>.instance.AddNotification(loseAlertNotification, auction.reward.GetContext(), auction.definition.title);
					}
				}
			}
		}

		private void AuctionStarted(Auction auction)
		{
			currentAuction = new AuctionViewModel(auction);
			auction.onBidPlaced += OnBidPlaced;
			// The auction definition picks the info prefab, which is parented under
			// customAuctionInfo and bound to this auction.
			Object.Instantiate<AuctionInfoUI>(auction.definition.customAuctionInfo, customAuctionInfo).Initialize(auction);
			UpdateBidDelta();
			panel.SetActive(true);
			SoundManager.instance.PlayOneShot(auctionStartAudioEvent, null, GameOptions.soundEffectsValue, 0);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (ManagerBehaviour<AuctionsManager>.instance != null)
			{
				ManagerBehaviour<AuctionsManager>.instance.onAuctionStarted -= AuctionStarted;
			}
		}

		private void UpdateBidDelta()
		{
			// The delta is the gap between the next bid and the player's last bid, made positive:
			// ascending from 100 to 120 shows +20, and descending from 100 to 80 shows -20.
			_bidDelta = playerAgent.currentAuction.bidController.CreateBid(Player.localPlayer, Mathf.Abs(playerAgent.currentAuction.nextBid - playerAgent.lastBidAmount));
		}

		private void OnBidPlaced(Bid obj)
		{
			UpdateBidDelta();
			if (obj.bidder == Player.localPlayer)
			{
				SoundManager.instance.PlayOneShot(playerBidAudioEvent, null, GameOptions.soundEffectsValue, 0);
			}
			else
			{
				SoundManager.instance.PlayOneShot(aiBidAudioEvent, null, GameOptions.soundEffectsValue, 0);
			}
		}

		public void Open()
		{
			if (currentAuction != null)
			{
				panel.SetActive(true);
			}
		}
	}
}
