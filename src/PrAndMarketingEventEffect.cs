using System;

namespace BelnoTor
{
	/// <summary>
	/// One effect of a PR and marketing event.
	/// </summary>
	[Serializable]
	public class PrAndMarketingEventEffect
	{
		[GameDataObjectProperty(typeof(PrAndMarketingEventEffectType))]
		public PrAndMarketingEventEffectType type;
	}
}
