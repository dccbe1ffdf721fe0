using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Settings shared by the settlements of the types it supports: the prefab they are made from,
	/// the urban area around the town center and the rules of population growth.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "settlementConfigs")]
	public class SettlementConfig : ScriptableObject
	{
		[System.Serializable]
		public class GrowthConfig
		{
			/// <summary>
			/// Consumed products per day from which the settlement grows.
			/// </summary>
			public int growthThreshold;

			public int prosperityThreshold;

			public int minGrowthPerConsumedProduct;

			public int maxGrowthPerConsumedProduct;

			public int maxProductsAffectingGrowth;

			/// <summary>
			/// Tiles at or above this pollution are left out of the urban area.
			/// </summary>
			public float maxAllowedPollution;
		}

		public SettlementBase settlementPrefab;

		[GameDataObjectProperty(typeof(SettlementType), null)]
		public List<SettlementType> settlementTypes = new List<SettlementType>();

		public SettlementUrbanAreaConfig urbanArea = new SettlementUrbanAreaConfig();

		public GrowthConfig growth = new GrowthConfig();

		public bool CanSpawnType(SettlementType type)
		{
			return settlementTypes.Contains(type);
		}
	}
}
