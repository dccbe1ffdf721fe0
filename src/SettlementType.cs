using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A kind of settlement: its town centre, decorations and the shops it builds per tier.
	/// </summary>
	public class SettlementType : ScriptableObject
	{
		[Serializable]
		public class TierShops
		{
			[GameDataObjectProperty(typeof(SettlementTier))]
			public SettlementTier tier;

			[GameDataObjectProperty(typeof(Building))]
			public List<Building> shops = new List<Building>();
		}

		public string settlementTypeName;

		[GameDataObjectProperty(typeof(Building))]
		public Building townCenterPrefab;

		/// <summary>
		/// Buildings a new settlement requests besides its houses.
		/// </summary>
		[GameDataObjectProperty(typeof(Building))]
		public List<Building> initialBuildings = new List<Building>();

		public SettlementDecorationConfig[] decorations = new SettlementDecorationConfig[0];
		public float plantTreeChance;
		public int priority;
		public AudioEvent fallbackAmbianceSound;
		public List<TierShops> shopsPerTier = new List<TierShops>();

		/// <summary>
		/// The shops of this tier and of every tier below it, appended to preAlloc (or a new list).
		/// </summary>
		public List<Shop> GetShops(SettlementTier tier, List<Shop> preAlloc = null)
		{
			List<Shop> result = preAlloc ?? new List<Shop>();
			for (SettlementTier current = tier; current; current = current.previousTier)
			{
				foreach (TierShops entry in shopsPerTier)
				{
					if (entry.tier != current)
					{
						continue;
					}

					foreach (Building prefab in entry.shops)
					{
						Shop shop = prefab ? prefab.GetComponent<Shop>() : null;
						if (shop)
						{
							result.Add(shop);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The residential prefabs listed for this type and the tier.
		/// </summary>
		public List<Building> GetHousePrefabs(SettlementTier tier)
		{
			var result = new List<Building>();
			foreach (UnityEngine.Object asset in GameData.instance.GetAssetsRO(typeof(SettlementResidentialPrefabCollection)))
			{
				var collection = (SettlementResidentialPrefabCollection) asset;
				if (collection.type == this && collection.tiers != null && collection.tiers.Contains(tier) && collection.prefabs != null)
				{
					result.AddRange(collection.prefabs);
				}
			}

			return result;
		}

		/// <summary>
		/// Average population a house of this type holds at the tier, over the residential prefabs
		/// listed for the type and tier; the tier's capacity of one tile when none is listed.
		/// </summary>
		public int GetAverageHouseCapacity(SettlementTier tier)
		{
			int total = 0;
			int count = 0;
			foreach (UnityEngine.Object asset in GameData.instance.GetAssetsRO(typeof(SettlementResidentialPrefabCollection)))
			{
				var collection = (SettlementResidentialPrefabCollection) asset;
				if (collection.type != this || collection.tiers == null || !collection.tiers.Contains(tier) || collection.prefabs == null)
				{
					continue;
				}

				foreach (Building prefab in collection.prefabs)
				{
					total += tier.houseCapacityPerTile * prefab.topology.area;
					count++;
				}
			}

			return count > 0 ? total / count : tier.houseCapacityPerTile;
		}
	}
}
