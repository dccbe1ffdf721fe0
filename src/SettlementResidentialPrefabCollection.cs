/*
 * Data asset grouping building prefabs under a settlement type and a list of tiers.
 * GetRandomPrefab returns null when prefabs is null; otherwise it returns an element at a random
 * index below prefabs.Count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {
[CreateAssetMenu(menuName = "Rise of Industry/Settlements/Settlement Residential Prefab Collection")]
public class SettlementResidentialPrefabCollection : ScriptableObject {
	[GameDataObjectProperty(typeof(SettlementType))]
	public SettlementType type;

	[GameDataObjectProperty(typeof(SettlementTier))]
	public List<SettlementTier> tiers;

	[GameDataObjectProperty(typeof(Building))]
	public List<Building> prefabs;

	public Building GetRandomPrefab() {
		return prefabs?[Random.Range(0, prefabs.Count)];
	}
}
}
