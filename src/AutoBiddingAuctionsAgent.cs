/*
 * Lets an AI player bid on its own. When an auction starts, it sets a money threshold from the
 * local player's balance times a random factor and draws a hesitation time from the personality's
 * evaluator. Every placed bid draws a new wait. When the wait runs out and the AI is not leading,
 * it asks the evaluator whether to bid, and it decides at most once per wait.
 */
using UnityEngine;

namespace BelnoTor
{

    [SavegameEntityComponent]
    public class AutoBiddingAuctionsAgent : AuctionsAgent
    {

        public AiPlayer aiPlayer
        {
            get
            {
                return this.actor as AiPlayer;
            }
        }

        private AiAuctionsEvaluator evaluator
        {
            get
            {
                return this.aiPlayer.personality.auctions;
            }
        }

        public float currentAuctionMoneyThreshold
        {
            get
            {
                return _moneyThreshold;
            }
        }

        [SavegameSerialized]
        private float _moneyThreshold;
        [SavegameSerialized]
        private float _hesitationTimer;

        private bool auctionOngoing { get { return _currentAuction != null; } }

        /// <summary>
        /// With no bids the leading bidder is null, so the AI is not counted as leading.
        /// </summary>
        private bool isHighestBidder { get { return _currentAuction.highestBid?.bidder == this.aiPlayer; } }

        public override void StartAuction(Auction auction)
        {
            base.StartAuction(auction);

            auction.onBidPlaced += OnBidPlaced;

            // For example, a local balance of 10,000 and a drawn factor of 0.4 give a threshold of
            // 4,000.
            _moneyThreshold = (float)MoneyManager.instance.GetBalance(Player.localPlayer.money) * this.evaluator.localPlayerBalanceRange.RandomInRange(false);
            UpdateHesitation();
        }

        /// <summary>
        /// Unsubscribes before the base class clears _currentAuction, which this line still needs.
        /// </summary>
        public override void EndAuction()
        {
            _currentAuction.onBidPlaced -= OnBidPlaced;

            base.EndAuction();
        }

        /// <summary>
        /// Any bid, including this AI's own, restarts the wait.
        /// </summary>
        private void OnBidPlaced(Bid bid)
        {
            UpdateHesitation();
        }

        private void UpdateHesitation()
        {
            _hesitationTimer = this.evaluator.GetHesitationTime();
        }

        protected virtual bool EvaluateAuction(Auction auction, Bid lastBid)
        {
            return this.evaluator.ShouldBid(auction, lastBid, this.aiPlayer);
        }

        /// <summary>
        /// Once the wait expires, the timer is set to infinity. The AI therefore decides once and
        /// then waits for the next bid to draw a new time.
        /// </summary>
        private void Update()
        {
            if (!auctionOngoing || isHighestBidder) return;

            _hesitationTimer -= Time.deltaTime;
            if (_hesitationTimer < 0)
            {
                if (EvaluateAuction(_currentAuction, _lastBid))
                {
                    MakeBid();
                }

                _hesitationTimer = float.PositiveInfinity;
            }
        }

        private void OnDestroy()
        {
            if (_currentAuction != null)
            {
                _currentAuction.onBidPlaced -= OnBidPlaced;
            }
        }

    }

}
