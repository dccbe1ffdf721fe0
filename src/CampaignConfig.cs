using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A campaign the assistant leads the player through.
	/// </summary>
	public class CampaignConfig : ScriptableObject
	{
		/// <summary>
		/// Run in order by the campaign controller.
		/// </summary>
		public Campaign.CampaignStep[] steps = new Campaign.CampaignStep[0];

		/// <summary>
		/// Resources the headquarters' region must offer while the campaign asks for it.
		/// </summary>
		[GameDataObjectProperty(typeof(ProductDefinition))]
		public List<ProductDefinition> headquartersResources = new List<ProductDefinition>();
	}
}
