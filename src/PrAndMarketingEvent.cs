using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A settlement's PR and marketing event: the effects it brings the actor it favours, and the
	/// days it runs.
	/// </summary>
	[SavegameGameDataObject]
	public class PrAndMarketingEvent : ScriptableObject
	{
		/// <summary>
		/// Placeholder in descriptionText for the settlement name.
		/// </summary>
		private const string SETTLEMENT_FORMAT_PARAM = "%s";

		public List<PrAndMarketingEventEffect> effects = new List<PrAndMarketingEventEffect>();

		[TextArea]
		public string descriptionText;

		public int duration;

		public string GetFormattedDescription(SettlementBase settlement)
		{
			return descriptionText.Replace(SETTLEMENT_FORMAT_PARAM, settlement.settlementName);
		}
	}
}
