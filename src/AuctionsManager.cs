/*
 * Runs auctions one at a time from a queue. EnqueueAuction queues an auction, and
 * TryStartNextAuction starts it, either at once or at the end of a later day. EndCurrentAuction
 * ends it, either paying and handing the reward to the leading bidder or resetting the reward. The
 * day-end handler ends the running auction once its days run out, and the auction's threshold
 * event ends it early. While an auction runs, the game speed may be lowered to level 0 and
 * restored afterwards, and nothing is queued or started while the campaign restricts auctions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{

    [SavegameManagerObject]
    public class AuctionsManager : ManagerBehaviour<AuctionsManager>, ILateWorldReadyListener
    {

        public Auction currentAuction
        {
            get
            {
                return _currentAuction;
            }
        }

        public Queue<Auction> auctionQueue
        {
            get
            {
                return _auctionQueue;
            }
        }

        [SavegameSerialized]
        private Auction _currentAuction;
        /// <summary>
        /// Not saved directly. OnSavegameSerialize copies it into _savegameAuctions, and
        /// AfterSavegameLoad rebuilds it in the same order.
        /// </summary>
        private Queue<Auction> _auctionQueue = new Queue<Auction>();
        [SavegameSerialized]
        private List<Auction> _savegameAuctions = new List<Auction>();

        public System.Action<Auction> onAuctionEnded;
        public System.Action<Auction> onAuctionStarted;

        /// <summary>
        /// Set only when this manager lowered the speed. Any later speed change clears it, so a
        /// speed chosen meanwhile is kept when the auction ends.
        /// </summary>
        private bool restoreSpeedAfterAuction;
        private int preAuctionSpeed;

        /// <summary>
        /// Re-raising onAuctionStarted after a load lets agents, whose auction reference is not
        /// saved, pick the auction up again.
        /// </summary>
        public void OnLateWorldBecameReady(bool isLoadedFromSavegame)
        {
            SpeedControls.instance.onLevelChangeEvent += this.OnSpeedChange;
            TimeManager.instance.onDayEnd += this.OnDayEnd;

            // In case of loading a savegame while an auction is already in progress
            if (isLoadedFromSavegame && _currentAuction != null)
            {
                onAuctionStarted?.Invoke(_currentAuction);
            }
        }

        private void OnSpeedChange(int level)
        {
            restoreSpeedAfterAuction = false;
        }

        /// <summary>
        /// Starts the new auction at once only when nothing is running and it is the sole queued
        /// entry. Otherwise it waits for OnDayEnd or an explicit TryStartNextAuction.
        /// </summary>
        public void EnqueueAuction(Auction auction)
        {
            if (Campaign.CampaignController.instance && Campaign.CampaignController.instance.auctionsRestricted) return;

            _auctionQueue.Enqueue(auction);
            if (_currentAuction == null && _auctionQueue.Count == 1)
            {
                TryStartNextAuction();
            }
        }

        /// <summary>
        /// Ends any running auction with claimReward false, so its reward is handed out only if its
        /// days are already up. It then starts the next queued auction.
        /// </summary>
        public void TryStartNextAuction()
        {
            if (Campaign.CampaignController.instance && Campaign.CampaignController.instance.auctionsRestricted) return;

            if (_currentAuction != null)
            {
                EndCurrentAuction(false);
            }

            if (_auctionQueue.Count > 0)
            {
                _currentAuction = _auctionQueue.Dequeue();
                _currentAuction.StartAuction(TimeManager.instance.today);
                // This subscription is removed again in EndCurrentAuction, so an auction's
                // threshold can end it only while it is the current one.
                _currentAuction.onThresholdReached += EndCurrentAuction;

                // Remembers the level before lowering it; levels of -1 and below are left as they
                // are. The flag is set after SetLevel, so OnSpeedChange cannot clear it if it runs
                // during that call.
                preAuctionSpeed = SpeedControls.instance.level;
                if(SpeedControls.instance.level > -1 && GameOptions.slowGameOnAuctions)
                {
                    SpeedControls.instance.SetLevel(0);
                    restoreSpeedAfterAuction = true;
                }

                onAuctionStarted?.Invoke(_currentAuction);
            }
        }

        /// <summary>
        /// With claimReward true, the leading bidder wins even if days remain; with false, it wins
        /// only when the auction is over. With no bids, or when neither condition holds, the reward
        /// is reset instead.
        /// </summary>
        public void EndCurrentAuction(bool claimReward)
        {
            if (_currentAuction == null) return;

            Debug.Log("Ending current auction");
            if ((_currentAuction.isOver || claimReward) && _currentAuction.bids.count > 0)
            {
                // A null bidder skips payment, the claim and the event, and only logs.
                IActor claimer = _currentAuction.highestBid.bidder;
                if (claimer != null) {
                    _currentAuction.bidController.Pay(_currentAuction.highestBid, _currentAuction.reward, _currentAuction.auctioner);
                    _currentAuction.reward.ClaimReward(claimer);
                    EventDispatcher.instance.DispatchEvent(new AuctionWonEvent() {actor = claimer, auction = _currentAuction });
                    if (claimer == Player.localPlayer) {
                        UI.TopNotificationsBar.CreateAuctionNotification(_currentAuction);
                    }
                } else {
                    Debug.Log("Current auction was won by an actor that doesn't exist anymore.");
                }
            }
            else
            {
                _currentAuction.reward.ResetReward();
            }

            // Listeners run while currentAuction still refers to the ended auction; it is cleared
            // afterwards.
            onAuctionEnded?.Invoke(_currentAuction);

            _currentAuction.onThresholdReached -= EndCurrentAuction;
            _currentAuction = null;

            // Restores the speed only if this manager lowered it and no speed change happened
            // since.
            if(restoreSpeedAfterAuction && GameOptions.slowGameOnAuctions)
            {
                SpeedControls.instance.SetLevel(preAuctionSpeed);
            }
        }

        /// <summary>
        /// Parameterless form that matches onThresholdReached; it always claims the reward.
        /// </summary>
        public void EndCurrentAuction()
        {
            EndCurrentAuction(true);
        }

        /// <summary>
        /// Checks the running auction and every queued one for a reward that grants this permit in
        /// this region.
        /// </summary>
        public bool HasPermitAuction(Region region, PermitType permitType)
        {
            if (currentAuction != null && HasPermitReward(region, permitType, currentAuction))
            {
                return true;
            }

            foreach (var auction in auctionQueue)
            {
                if (HasPermitReward(region, permitType, auction))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An assets reward matches on permit type and region list. A PR reward matches when the
        /// auctioneer is a Settlement in that region and any of its effects grants the permit.
        /// Other reward types never match.
        /// </summary>
        private bool HasPermitReward(Region region, PermitType permitType, Auction auction)
        {
            if (auction.reward is AssetsAuctionReward assetsAuctionReward)
            {
                return assetsAuctionReward.permitType == permitType && assetsAuctionReward.regions.Contains(region);
            }
            else if (auction.reward is PrAndMarketingAuctionReward prMarketingAuctionReward)
            {
                return (auction.auctioner as Settlement)?.region == region && prMarketingAuctionReward.rewardEvent.effects.Any((effect) => (effect.type as GrantPermitPrAndMarketingEventEffectType)?.permit == permitType);
            }

            return false;
        }

        /// <summary>
        /// At each day end, this starts a queued auction when none is running, or ends the running
        /// one, with its reward, once its days are used up.
        /// </summary>
        private void OnDayEnd(GameDate gd)
        {
            if (_currentAuction == null)
            {
                TryStartNextAuction();
            }
            else
            {
                if (_currentAuction.isOver)
                {
                    EndCurrentAuction(true);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (TimeManager.instance)
            {
                TimeManager.instance.onDayEnd -= this.OnDayEnd;
            }

            if (SpeedControls.instance) { 
                SpeedControls.instance.onLevelChangeEvent -= this.OnSpeedChange;
            }
        }

        /// <summary>
        /// Copies the queue into the serialized list before saving.
        /// </summary>
        public virtual void OnSavegameSerialize()
        {
            _savegameAuctions = new List<Auction>(_auctionQueue);
        }

        public virtual void AfterSavegameLoad()
        {
            _auctionQueue = new Queue<Auction>(_savegameAuctions);
        }

    }

}
