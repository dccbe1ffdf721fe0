using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The leanings of an AI rival, such as the buildings it won't run.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "aiPlayerPersonalities")]
	public class AiPlayerPersonality : ScriptableObject
	{
		[GameDataObjectProperty(typeof(BuildingCategory))]
		public List<BuildingCategory> hatedBuildings = new List<BuildingCategory>();

		/// <summary>
		/// How the rival bids in auctions.
		/// </summary>
		public AiAuctionsEvaluator auctions = new AiAuctionsEvaluator();

		/// <summary>
		/// Technologies the rival gets at the start without researching them.
		/// </summary>
		[GameDataObjectProperty(typeof(TechTreeUnlock))]
		public List<TechTreeUnlock> freeUnlocks = new List<TechTreeUnlock>();
	}
}
