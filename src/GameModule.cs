using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A playable game module (the base game or an expansion): its id, the world generation it
	/// uses by default and the assets it brings into the game data.
	/// </summary>
	public class GameModule : ScriptableObject
	{
		public string id;
		public string displayName;
		public string workshopTitlePrefix;

		public WGComposition standardComposition;
		public CampaignConfig assistantCampaign;
		public CurrencyFormatter currencyFormatter;

		/// <summary>
		/// Assets added to the game data when the module is set.
		/// </summary>
		public List<UnityEngine.Object> assets = new List<UnityEngine.Object>();

		public override string ToString()
		{
			return string.IsNullOrEmpty(displayName) ? id : displayName;
		}
	}
}
