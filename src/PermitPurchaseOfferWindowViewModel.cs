/*
 * Backs the region permit offer window. Every property reads the local player's current offer from
 * LocalPlayerPurchaseOfferAgent when accessed, falling back to 0 or null when there is no offer.
 * Once the world is ready, the window listens for offer events and shows itself only for a new
 * offer. Accept and reject are passed to the agent.
 */
using UnityEngine;

namespace BelnoTor
{
    public class PermitPurchaseOfferWindowViewModel : MonoBehaviour, IWorldReadyListener
    {
        public RegionPurchaseOffer offer => Player.localPlayer.Get<LocalPlayerPurchaseOfferAgent>().currentOffer;

        public IActor offeringActor => offer?.offeringActor;
        public string offeringActorName => offeringActor?.actorName;
        /// <summary>
        /// With no offer, both amount and remaining days read 0, so the currency string still
        /// formats.
        /// </summary>
        public int offeredAmount => offer?.offeredAmount ?? 0;
        public string offeredAmountCurrencyString => Currency.ToString(offeredAmount);
        public int remainingDays => offer?.remainingDays ?? 0;
        public Region region => offer?.region;
        public string regionName => region?.regionName;

        public bool hasOffer => offer != null;
        public bool isOpen => gameObject.activeSelf;
        public bool hasOfferAndIsClosed => hasOffer && !isOpen;

        public void SetVisiblity(bool visible)
        {
            gameObject.SetActive(visible);
        }

        public void Open()
        {
            SetVisiblity(true);
        }

        public void Close()
        {
            SetVisiblity(false);
        }

        public void AcceptOffer()
        {
            Player.localPlayer.Get<LocalPlayerPurchaseOfferAgent>().AcceptCurrentOffer();
        }

        public void RejectOffer()
        {
            Player.localPlayer.Get<LocalPlayerPurchaseOfferAgent>().RejectCurrentOffer();
        }

        private void OnCurrentOfferChanged(RegionPurchaseOfferEvent e)
        {
            // Any state other than NEW hides the window, so it closes when an offer ends even if
            // the player did not close it.
            SetVisiblity(e.state == RegionPurchaseOfferState.NEW);
        }

        public void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            ManagerBehaviour<EventDispatcher>.instance.AddReceiver<RegionPurchaseOfferEvent>(this, OnCurrentOfferChanged);
        }

        private void OnDestroy()
        {
            if (ManagerBehaviour<EventDispatcher>.instance != null)
            {
                ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<RegionPurchaseOfferEvent>(this);
            }
        }
    }
}
