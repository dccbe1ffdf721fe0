using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// What one effect of a PR and marketing event does for the actor it favours.
	/// </summary>
	[SavegameGameDataObject]
	public abstract class PrAndMarketingEventEffectType : ScriptableObject
	{
		public abstract void Apply(IActor actor, SettlementBase settlement);
	}
}
