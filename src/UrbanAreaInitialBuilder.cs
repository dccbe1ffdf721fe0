/*
 * During a settlement's initial build, it queues the type's initial buildings starting from a
 * deterministic random offset. It then queues enough houses, tier by tier, to hold the current
 * population.
 */
using System.Linq;
using UnityEngine;

namespace BelnoTor {
public class UrbanAreaInitialBuilder : SettlementBehaviour, IInitialBuildParticipant {
	private ISettlementUrbanPlanner urbanPlanner => settlement.urbanPlanner;
	public int priority => 150;

	public void PerformInitialBuild(ActorBuildingQueue buildingQueue) {
		BuildInitialBuildings(buildingQueue);
		BuildHouses();
	}

	private void BuildInitialBuildings(ActorBuildingQueue buildingQueue) {
		var initialBuildings = settlement.type.initialBuildings;
		var offset = ManagerBehaviour<World>.instance.deterministicRandom.Next(0, initialBuildings.Count);
		for (var i = 0; i < initialBuildings.Count; i++) {
			// For example, with 3 buildings and offset 1, the order is 1, 2, 0.
			var prefab = initialBuildings[(i + offset) % initialBuildings.Count];
			buildingQueue.RequestBuilding(prefab, settlement.placementContext, null);
		}
	}

	private void BuildHouses() {
		var allTiers = GameData.instance.GetAssets<SettlementTier>();
		allTiers.Sort((x, y) => x.tierId.CompareTo(y.tierId));
		foreach (var tier in allTiers) {
			var minPopulation = settlement.growth.GetTierThreshold(tier);
			var maxPopulation = tier.nextTier ? settlement.growth.GetTierThreshold(tier.nextTier) : int.MaxValue;
			// For example, thresholds 0 and 100 with a population of 140 put 100 people in the
			// first tier and 40 in the next.
			var populationInThisTier = Mathf.Min(settlement.population, maxPopulation) - minPopulation;

			var capacity = settlement.type.GetAverageHouseCapacity(tier);
			// For example, an average capacity of 8 over a previous tier's 5 leaves 3 extra people
			// per house.
			if (tier.previousTier && tier.houseCapacityPerTile > tier.previousTier.houseCapacityPerTile) {
				// Upgraded houses will take one free space from the lower tier houses.
				var capacityBefore = settlement.type.GetAverageHouseCapacity(tier.previousTier);
				capacity -= capacityBefore;
			}

			// Rounds up so the last partly filled house is still built.
			var housesCount = Mathf.CeilToInt((float) populationInThisTier / capacity);
			urbanPlanner.ExpandUrbanArea(housesCount, tier);
			// A population below the next threshold means no higher tier has people.
			if (settlement.population < maxPopulation) {
				// This is the last tier found.
				break;
			}
		}
		ListPool<SettlementTier>.Return(allTiers);
	}
}
}
