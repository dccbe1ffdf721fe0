using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A settlement's PR and marketing event: the effects it brings the actor it favours.
	/// </summary>
	[SavegameGameDataObject]
	public class PrAndMarketingEvent : ScriptableObject
	{
		public List<PrAndMarketingEventEffect> effects = new List<PrAndMarketingEventEffect>();
	}
}
