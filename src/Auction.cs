/*
 * Holds one running auction: its definition, reward, auctioneer, start bid, duration and its bids,
 * with at most one bid per bidder, kept sorted so the first entry is the leading bid. Bids arrive
 * through MakeBid, which asks the BidController to build and verify them. Each accepted bid
 * replaces any earlier bid by the same bidder, re-sorts the list, and raises onThresholdReached
 * and onBidPlaced. The countdown runs from the date given to StartAuction, and each successful
 * MakeBid for an actor moves that date to today. The reward's own serialization is run from the
 * savegame hooks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{

    [SavegameSpecialSerialized]
    public class Auction
    {

        public event System.Action<Bid> onBidPlaced;

        public string description
        {
            get
            {
                return _description;
            }
        }

        public string title
        {
            get
            {
                return _definition.title;
            }
        }

        public int duration
        {
            get
            {
                return _duration;
            }
        }

        public float startBid
        {
            get
            {
                return _startBid;
            }
        }

        /// <summary>
        /// Next amount a bidder would offer. While there are no bids it is the start bid; otherwise
        /// the controller steps from the leading bid. For example, a leading bid of 500 with a step
        /// of 100 on an ascending controller gives 600.
        /// </summary>
        public float nextBid
        {
            get
            {
                if (_bids.Count > 0)
                {
                    return _bidder.NextBid(highestBid.amount);
                }
                else
                {
                    return this.startBid;
                }
            }
        }

        public BidController bidController
        {
            get
            {
                return _bidder;
            }
        }

        public IAuctionReward reward
        {
            get
            {
                return _reward;
            }
        }

        public AuctionDefinition definition
        {
            get
            {
                return _definition;
            }
        }

        /// <summary>
        /// Days left, counted from _startDate and clamped to zero at both ends. For example,
        /// duration 5, started on day 10, today day 13 gives 2, and a today before the start counts
        /// as 0 days passed.
        /// </summary>
        public int remainingDays
        {
            get
            {
                int duration = this.duration;
                int passed = Mathf.Max(0, (TimeManager.instance.today - _startDate).CountDays());
                return Mathf.Max(0, duration - passed);
            }
        }

        public bool isOver
        {
            get
            {
                return remainingDays <= 0;
            }
        }

        /// <summary>
        /// PlaceBid sorts with the controller, so index 0 is the best bid for its bid type: the
        /// largest for ascending, the smallest for descending.
        /// </summary>
        public Bid highestBid
        {
            get
            {
                if (_bids.Count == 0)
                {
                    return null;
                }
                return _bids[0];
            }
        }

        public bool showAuctioneer
        {
            get
            {
                return _definition.showAuctioneer;
            }
        }

        public IActor auctioner
        {
            get
            {
                return _auctioner;
            }
        }

        /// <summary>
        /// Builds a new read-only wrapper over the live list on each access.
        /// </summary>
        public ReadOnlyList<Bid> bids
        {
            get
            {
                return new ReadOnlyList<Bid>(_bids);
            }
        }

        /// <summary>
        /// Raised by PlaceBid when the leading bid equals the controller threshold. AuctionsManager
        /// subscribes EndCurrentAuction to it, so reaching the threshold ends the auction with the
        /// reward claimed.
        /// </summary>
        public System.Action onThresholdReached;

        [SavegameSerialized]
        private int _duration;
        [SavegameSerialized]
        private float _startBid;
        [SavegameSerialized(isGameDataEntity = true)]
        private BidController _bidder;
        [SavegameSerialized]
        private IAuctionReward _reward;
        [SavegameSerialized]
        private GameDate _startDate;
        [SavegameSerialized]
        private IActor _auctioner;
        [SavegameSerialized(isGameDataEntity = true)]
        private AuctionDefinition _definition;
        [SavegameSerialized]
        private List<Bid> _bids = new List<Bid>();
        [SavegameSerialized]
        private string _description;

        /// <summary>
        /// Leaves every field at its default; _bids still starts as an empty list from its
        /// initializer.
        /// </summary>
        public Auction() { }

        public Auction(AuctionDefinition definition, int duration, float startBid, BidController bidder, IAuctionReward reward, IActor auctioner)
        {
            _definition = definition;
            _duration = duration;
            _startBid = startBid;
            _bidder = bidder;
            _reward = reward;
            _auctioner = auctioner;
        }

        public void SetDescription(string description)
        {
            _description = description;
        }

        /// <summary>
        /// Only records the start date; queuing and events are handled by AuctionsManager.
        /// </summary>
        public void StartAuction(GameDate startDate)
        {
            Debug.Log("Starting auction!");
            _startDate = startDate;
        }

        /// <summary>
        /// Creates a bid at nextBid for the actor. On success the start date moves to today, so the
        /// duration is counted again from the latest bid. On failure the out bid is null.
        /// </summary>
        public bool MakeBid(IActor actor, out Bid bid)
        {
            var newBid = bidController.CreateBid(actor, nextBid);
            if (PlaceBid(newBid))
            {
                bid = newBid;
                _startDate = TimeManager.instance.today;
                return true;
            }
            bid = null;
            return false;
        }

        /// <summary>
        /// Places a ready-made bid as it is; unlike the actor overload, it does not move the start
        /// date.
        /// </summary>
        public bool MakeBid(Bid bid)
        {
            return PlaceBid(bid);
        }

        /// <summary>
        /// The bidder's index is looked up first. A bid that fails Verify leaves the list untouched
        /// and returns false.
        /// </summary>
        private bool PlaceBid(Bid bid)
        {
            var lastBidIndex = _bids.FindIndex((Bid b) => b.bidder == bid.bidder);

            if (bidController.Verify(bid, reward))
            {
                if (lastBidIndex >= 0)
                {
                    // Replacing keeps one entry per bidder, so a raised bid overwrites that
                    // bidder's earlier one instead of adding another.
                    _bids[lastBidIndex] = bid;
                }
                else
                {
                    _bids.Add(bid);
                }
                // The sort must come before the threshold check and the event, because both read
                // highestBid as _bids[0].
                _bids.Sort(bidController);

                // Amounts are floats, so the match is approximate. NextBid clamps to the
                // threshold, so a run of stepped bids lands on the threshold value itself.
                if (_bidder.useThreshold && Mathf.Approximately(_bidder.threshold, highestBid.amount))
                {
                    onThresholdReached?.Invoke();
                }

                onBidPlaced?.Invoke(bid);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the actor has no bid in this auction.
        /// </summary>
        public Bid GetBid(IActor actor)
        {
            return bids.FirstOrDefault((Bid b) => b.bidder == actor);
        }

        public string FormatBid(Bid bid)
        {
            return _bidder.FormatBid(bid, _reward);
        }

        /// <summary>
        /// The reward keeps its own savegame form; these hooks pass the call on to it.
        /// </summary>
        public void OnSavegameDeserialize()
        {
            _reward.Deserialize();
        }

        public void OnSavegameSerialize()
        {
            _reward.Serialize();
        }

        public override string ToString()
        {
            return definition.title + " (" + _reward.ToString() + ")";
        }

    }

}
