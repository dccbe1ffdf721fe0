/*
 * A data asset describing one kind of auction: its title, default start bid and duration, and the
 * bid controller, reward generator and info panel it uses. The GenerateAuction overloads build an
 * Auction from it, taking either the defaults or the given duration and start bid. Every overload
 * passes this definition's bidController. The returned auction is neither started nor queued here.
 */
using UnityEngine;

namespace BelnoTor
{

    [CreateAssetMenu(menuName = "Rise of Industry/Auctions/AuctionDefinition")]
    [SavegameGameDataObject(gameDataType = "auctionDefinitions")]
    public class AuctionDefinition : ScriptableObject
    {

        public string title;
        public float startingBid;
        public int duration;
        /// <summary>
        /// Returns true in this class; subclasses may override it.
        /// </summary>
        public virtual bool showAuctioneer
        {
            get
            {
                return true;
            }
        }

        [GameDataObjectProperty(typeof(BidController))]
        public BidController bidController;
        [GameDataObjectProperty(typeof(AuctionRewardGenerator))]
        public AuctionRewardGenerator rewardGenerator;
        [GameDataObjectProperty(typeof(AuctionInfoUI))]
        [UnityEngine.Serialization.FormerlySerializedAs("cusctomAuctionInfo")]
        public AuctionInfoUI customAuctionInfo;

        /// <summary>
        /// Returns null when the generator is not of type T.
        /// </summary>
        public T GetRewardGenerator<T>() where T : AuctionRewardGenerator
        {
            return rewardGenerator as T;
        }

        public Auction GenerateAuction(IActor auctioner, IAuctionReward reward)
        {
            return new Auction(this, this.duration, this.startingBid, bidController, reward, auctioner);
        }

        public Auction GenerateAuction(int auctionDuration, IActor auctioner, IAuctionReward reward)
        {
            return new Auction(this, auctionDuration, this.startingBid, bidController, reward, auctioner);
        }

        public Auction GenerateAuction(int auctionDuration, int auctionStartingBid, IActor auctioner, IAuctionReward reward)
        {
            return new Auction(this, auctionDuration, auctionStartingBid, bidController, reward, auctioner);
        }

    }

}
