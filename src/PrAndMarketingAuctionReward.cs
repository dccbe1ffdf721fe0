using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A settlement's PR and marketing event, whose effects go to the auction's winner; the event
	/// then runs in the settlement for the winner.
	/// </summary>
	[SavegameSpecialSerialized]
	public class PrAndMarketingAuctionReward : IAuctionReward
	{
		[SavegameSerialized(isGameDataEntity = true)]
		public PrAndMarketingEvent rewardEvent;

		public SettlementBase settlement;

		[SavegameSerialized]
		private Guid _savegameSettlement;

		public PrAndMarketingAuctionReward()
		{
		}

		public PrAndMarketingAuctionReward(PrAndMarketingEvent rewardEvent, SettlementBase settlement)
		{
			this.rewardEvent = rewardEvent;
			this.settlement = settlement;
		}

		public void ClaimReward(IActor actor)
		{
			foreach (PrAndMarketingEventEffect effect in rewardEvent.effects)
			{
				effect.type.Apply(actor, settlement);
			}
			PrAndMarketingEventSource eventSource = settlement.GetComponent<PrAndMarketingEventSource>();
			if (eventSource)
			{
				eventSource.StartEvent(rewardEvent, actor);
			}
		}

		/// <summary>
		/// Nobody won: the settlement's region waits out the auction cooldown.
		/// </summary>
		public void ResetReward()
		{
			settlement.region.permitAuctionCooldown = PermitManager.instance.permitAuctionCooldown;
		}

		public Component GetContext()
		{
			return settlement;
		}

		public void Serialize()
		{
			_savegameSettlement = GuidMapper.instance.GetGUIDForObject(settlement);
		}

		public void Deserialize()
		{
			settlement = GuidMapper.instance.GetObjectByGuid<SettlementBase>(_savegameSettlement);
		}

		public override string ToString()
		{
			return rewardEvent.name + " (" + settlement.settlementName + ")";
		}
	}
}
