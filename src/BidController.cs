/*
 * Base data asset for an auction's bidding rules. Subclasses decide whether a bid is allowed, how
 * it is paid and how it is shown, while this class creates bids, orders them and steps to the next
 * amount. As an IComparer it is passed to List.Sort, so the best bid ends up first. NextBid moves
 * by bidAmount, held back by the optional threshold.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{

    [System.Serializable]
    [SavegameGameDataObject]
    public abstract class BidController : ScriptableObject, IComparer<Bid>
    {

        public enum BidType
        {
            ASCENDING, DESCENDING
        };

        #region RECOMMENDED IMPLEMENTATION

        public float bidAmount;
        public bool useThreshold;
        public float threshold = 0;
        public BidType bidType = BidType.ASCENDING;

        #endregion

        public abstract bool Verify(Bid bid, IAuctionReward reward);
        public abstract void Pay(Bid bid, IAuctionReward reward, IActor auctioner);

        public virtual Bid CreateBid(IActor bidder, float amount)
        {
            return new Bid(bidder, amount);
        }

        /// <summary>
        /// Orders bids best first. Ascending puts larger amounts first (600 before 500); descending
        /// puts smaller amounts first.
        /// </summary>
        public virtual int Compare(Bid x, Bid y)
        {
            if (bidType == BidType.DESCENDING)
            {
                return x.amount.CompareTo(y.amount);
            }
            else
            {
                return y.amount.CompareTo(x.amount);
            }
        }

        /// <summary>
        /// Steps up or down by bidAmount and, with useThreshold, never passes the threshold. For
        /// example, ascending, last bid 500, step 100 and threshold 550 give 550 instead of 600.
        /// </summary>
        public float NextBid(float lastBid)
        {
            float bid = lastBid + ((bidType == BidType.ASCENDING) ? bidAmount : -bidAmount);

            if (useThreshold)
            {
                if (bidType == BidType.ASCENDING)
                {
                    return Mathf.Min(bid, threshold);
                }
                else
                {
                    return Mathf.Max(bid, threshold);
                }
            }

            return bid;
        }

        public abstract string FormatBid(Bid bid, IAuctionReward reward);
    }

}
