/*
 * Tracks, for one actor, the auction now running and that actor's latest bid in it. It follows
 * AuctionsManager's start and end events. On start it keeps the auction and recovers any bid the
 * actor already holds there; on end it clears both. CanBid and MakeBid both go through the
 * auction's bid controller at the auction's next bid amount.
 */
namespace BelnoTor
{

    [SavegameEntityComponent]
    public class AuctionsAgent : ActorComponent, IAuctionsAgent
    {

        /// <summary>
        /// Not saved. After a savegame loads it is refilled when the manager raises
        /// onAuctionStarted again.
        /// </summary>
        protected Auction _currentAuction;
        [SavegameSerialized]
        protected Bid _lastBid;

        public Auction currentAuction
        {
            get
            {
                return _currentAuction;
            }
        }

        /// <summary>
        /// Gives 0 when the actor has not bid.
        /// </summary>
        public float lastBidAmount
        {
            get
            {
                return _lastBid?.amount ?? 0f;
            }
        }

        public Bid lastBid
        {
            get
            {
                return _lastBid;
            }
        }

        public bool hasBid { get { return _lastBid != null; } }

        private void Start()
        {
            AuctionsManager.instance.onAuctionEnded += this.AuctionEnded;
            AuctionsManager.instance.onAuctionStarted += this.StartAuction;
        }

        public virtual void EndAuction()
        {
            _currentAuction = null;
            _lastBid = null;
        }

        /// <summary>
        /// Builds a trial bid at the next amount and verifies it without placing it, so the auction
        /// is left unchanged.
        /// </summary>
        public virtual bool CanBid()
        {
            if (_currentAuction != null)
            {
                var bid = _currentAuction.bidController.CreateBid(this.actor, _currentAuction.nextBid);
                return _currentAuction.bidController.Verify(bid, _currentAuction.reward);
            }

            return false;
        }

        /// <summary>
        /// Does nothing without a running auction. A rejected bid keeps the previous _lastBid.
        /// </summary>
        public virtual void MakeBid()
        {
            if (_currentAuction != null)
            {
                Bid bid = null;
                if (_currentAuction.MakeBid(this.actor, out bid))
                {
                    _lastBid = bid;
                }
            }
        }

        /// <summary>
        /// Clears _lastBid first, then takes the actor's existing bid if one exists. This restores
        /// the bid when joining an auction that is already in progress, such as after loading.
        /// </summary>
        public virtual void StartAuction(Auction auction)
        {
            _currentAuction = auction;
            _lastBid = null;

            foreach (var bid in _currentAuction.bids)
            {
                if (bid.bidder == actor)
                {
                    _lastBid = bid;
                    break;
                }
            }
        }

        /// <summary>
        /// Skips unsubscribing when no manager instance exists.
        /// </summary>
        private void OnDestroy()
        {
            if (AuctionsManager.instance != null)
            {
                AuctionsManager.instance.onAuctionEnded -= this.AuctionEnded;
                AuctionsManager.instance.onAuctionStarted -= this.StartAuction;
            }
        }

        private void AuctionEnded(Auction auction)
        {
            EndAuction();
        }

    }

}
