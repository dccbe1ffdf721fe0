using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Grants the actor a permit for the settlement's region.
	/// </summary>
	public class GrantPermitPrAndMarketingEventEffectType : PrAndMarketingEventEffectType
	{
		[GameDataObjectProperty(typeof(PermitType))]
		public PermitType permit;

		public override void Apply(IActor actor, SettlementBase settlement)
		{
			PermitManager.instance.GrantPermitToActor(settlement.region, permit, actor);
		}
	}
}
