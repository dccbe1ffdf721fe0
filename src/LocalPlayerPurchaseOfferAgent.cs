/*
 * Holds at most one pending offer from another actor to buy one of this actor's regions.
 * HandleOffer prices the region through CompanyStats using the RegionPurchaseAgent's asset
 * multiplier and announces it. AcceptCurrentOffer and RejectCurrentOffer apply the offer, dispatch
 * the matching event and clear it. A day-end handler, subscribed in OnActorAwake, counts the offer
 * down and rejects it when its days run out.
 */
using UnityEngine;

namespace BelnoTor
{
	[SavegameEntityComponent]
	public class LocalPlayerPurchaseOfferAgent : ActorComponent
	{
		public int autoRejectAfterDays = 30;

		[SavegameSerialized]
		private RegionPurchaseOffer _currentOffer;

		public RegionPurchaseOffer currentOffer => _currentOffer;

		public bool HasOffer() => _currentOffer != null;

		public void HandleOffer(Region region, IActor offeringActor)
		{
			// A second offer arriving while one is pending is logged and dropped, not queued.
			if (HasOffer())
			{
				Debug.LogError("There is already an active offer!");
				return;
			}

			int offeredAmount =
				actor.Get<CompanyStats>().ComputeRegionValue(region, actor.Get<RegionPurchaseAgent>().assetsValueMultiplier);

			_currentOffer = new RegionPurchaseOffer(region, offeringActor, offeredAmount, autoRejectAfterDays);
			RegionPurchaseOfferEvent.New(_currentOffer);
		}

		[ContextMenu("Force Offer")]
		public void DebugForceRandomOffer()
		{
			var aiPlayers = AiPlayerManager.instance.aiPlayers;

			if (aiPlayers.count == 0)
			{
				Debug.LogError("No AI players on the map!");
				return;
			}

			// Random.Range with int bounds excludes the maximum, so any index from 0 to count-1
			// can be picked.
			AiPlayer offeringPlayer = aiPlayers[UnityEngine.Random.Range(0, aiPlayers.count)];

			Region region = null;

			foreach (Region r in RegionManager.instance.regions)
			{
				// Takes the first region, in RegionManager order, whose permit the local player
				// holds and that does not contain their HQ.
				if (PermitManager.instance.GetPermitOwner(r) == Player.localPlayer &&
				    r != Player.localPlayer.hq.region)
				{
					region = r;
					break;
				}
			}

			if (region == null)
			{
				Debug.LogError("No player region to purchase!");
				return;
			}

			HandleOffer(region, offeringPlayer);
		}

		public void AcceptCurrentOffer()
		{
			if (!HasOffer())
			{
				Debug.LogError("There is no offer to accept!");
				return;
			}

			// Accept moves the region to the offering actor; the event is dispatched before
			// clearing, so listeners still receive the offer.
			_currentOffer.Accept(actor);
			RegionPurchaseOfferEvent.Accepted(_currentOffer);
			_currentOffer = null;
		}

		public void RejectCurrentOffer()
		{
			if (!HasOffer())
			{
				Debug.LogError("There is no offer to reject!");
				return;
			}

			_currentOffer.Reject(actor);
			RegionPurchaseOfferEvent.Rejected(_currentOffer);
			_currentOffer = null;
		}

		private void OnDayEnd(GameDate gd)
		{
			TickOffer();
		}

		private void TickOffer()
		{
			if (!HasOffer()) return;

			// With autoRejectAfterDays at 30, the offer is rejected at the end of its 30th day. An
			// offer starting at 0 or less is never counted down and waits for an explicit answer.
			if (_currentOffer.remainingDays > 0)
				if (--_currentOffer.remainingDays == 0)
					RejectCurrentOffer();
		}

		public override void OnActorAwake(IActor actor)
		{
			base.OnActorAwake(actor);

			TimeManager.instance.onDayEnd += OnDayEnd;
		}

		private void OnDestroy()
		{
			// Unsubscribing is skipped when TimeManager.instance is already null at teardown.
			if (TimeManager.instance != null)
				TimeManager.instance.onDayEnd -= OnDayEnd;
		}
	}
}
