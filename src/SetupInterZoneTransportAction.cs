/*
 * Sets up warehouse-to-warehouse transport between the player's zones. The first pass gives each
 * zone's last warehouse a map of product to target stock: 15 days of the zone's consumption for
 * each ingredient its producers use, plus 15 days of each goal's need where that warehouse has a
 * slot delivering the goal. The second pass caps what each warehouse accepts to its map. It also
 * adds or keeps manual slots from every other warehouse whose zone has net production of a needed
 * product. The passes must run in this order because the second reads the maps of both source and
 * destination.
 */
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Setup Inter Zone Transport")]
	public class SetupInterZoneTransportAction : AiPlayerAction {
		
		/// <summary>
		/// Days of stock to target; for example, a consumption of 2.3 per day gives a target of
		/// ceil(34.5) = 35.
		/// </summary>
		private const int KEEP_ENOUGH_PRODUCT_FOR_DAYS = 15;

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			var player = state.player;
			var productGoals = state.productGoals;

			// Maps are keyed by warehouse, and every pooled inner map is returned when the task
			// ends.
			var productMaps = DictionaryPool<Warehouse, Dictionary<ProductDefinition, int>>.Get();

			foreach(var region in player.ownedRegions) {
				RegionZones zones;
				if (player.zones.TryGetZonesIfReady(region, out zones)) {
					InitializeProductMap(player, productGoals, zones.industrialZone, productMaps);
					InitializeProductMap(player, productGoals, zones.ruralZone, productMaps);
				}
			}

			foreach(var region in player.ownedRegions) {
				RegionZones zones;
				if (player.zones.TryGetZonesIfReady(region, out zones)) {
					SetupTransportToZone(player, zones.industrialZone, productMaps);
					SetupTransportToZone(player, zones.ruralZone, productMaps);
				}
			}

			foreach(var productMap in productMaps.Values) {
				DictionaryPool<ProductDefinition,int>.Return(productMap);
			}
			DictionaryPool<Warehouse, Dictionary<ProductDefinition, int>>.Return(productMaps);
			return TaskStatus.Success;
		}

		private void InitializeProductMap(AiPlayer player, ReadOnlyList<AiProductGoal> goals, RegionZone zone, Dictionary<Warehouse, Dictionary<ProductDefinition,int>> productMap) {
			var warehouse = zone.lastWarehouse;
			if (warehouse == null) {
				return;
			}

			var localMap = DictionaryPool<ProductDefinition, int>.Get();
			// The map is registered before it is filled, so warehouses whose producers need
			// nothing still get an empty entry.
			productMap[warehouse] = localMap;

			var requiredProducts = HashSetPool<ProductDefinition>.Get();
			foreach(var producer in zone.producers) {
				foreach(var ingredient in producer.currentRecipe.ingredients) {
					requiredProducts.Add(ingredient.definition);
				}
			}

			foreach(var product in requiredProducts) {
				var dailyConsumption = zone.GetDailyConsumption(product);
				localMap[product] = Mathf.CeilToInt(dailyConsumption * KEEP_ENOUGH_PRODUCT_FOR_DAYS);
			}

			HashSetPool<ProductDefinition>.Return(requiredProducts);

			var manualDestinationManager = warehouse.building.manualDestinations;
			foreach(var goal in goals) {
				if (manualDestinationManager.HasSlot(goal.product, goal.destination)) {
					int amount;
					// Goal need is added on top of any consumption target; for example, a target
					// of 30 plus a need of 1.5 per day gives 30 + 23 = 53.
					if (!localMap.TryGetValue(goal.product, out amount)) {
						amount = 0;
					}
					amount += Mathf.CeilToInt(goal.GetDailyNeed(player) * KEEP_ENOUGH_PRODUCT_FOR_DAYS);
					localMap[goal.product] = amount;
				}
			}
		}

		private void SetupTransportToZone(AiPlayer player, RegionZone zone, Dictionary<Warehouse, Dictionary<ProductDefinition,int>> productMap) {
			var warehouse = zone.lastWarehouse;
			if (warehouse == null) {
				return;
			}

			// The indexer relies on the first pass having created a map for this warehouse.
			var localMap = productMap[warehouse];
			// Caps are cleared and then set only for products in this warehouse's map.
			warehouse.storage.ClearMaxAccepted();
			foreach(var keyValuePair in localMap) {
				var productDefinition = keyValuePair.Key;
				var amount = keyValuePair.Value;
				warehouse.storage.SetMaxAccepted(productDefinition, amount);
			}

			// Every other ready zone's warehouse is considered as a source for this destination.
			foreach(var region in player.ownedRegions) {
				RegionZones zones;
				if (player.zones.TryGetZonesIfReady(region, out zones)) {
					SetupTransportToWarehouse(productMap, warehouse, zones.industrialZone);
					SetupTransportToWarehouse(productMap, warehouse, zones.ruralZone);
				}
			}
		}

		private void SetupTransportToWarehouse(Dictionary<Warehouse, Dictionary<ProductDefinition,int>> productMap, Warehouse destination, RegionZone sourceZone) {
			var source = sourceZone.lastWarehouse;
			// Zones without a warehouse, and the destination itself, are skipped.
			if (source == null || source == destination) {
				return;
			}

			var destinationMap = productMap[destination];
			var productsNeededInDestination = HashSetPool<ProductDefinition>.Get();
			foreach(var product in destinationMap.Keys) {
				productsNeededInDestination.Add(product);
			}

			var manualDestinationManager = source.building.manualDestinations;
			// Slots to this destination are cleared unless the product is still needed there and
			// the source zone has positive net production of it.
			for(var i = manualDestinationManager.slots.Count - 1; i >= 0; i--) {
				var manualDestination = manualDestinationManager.slots[i];
				if (manualDestination.destination != destination.logistics) {
					continue;
				}

				if (productsNeededInDestination.Contains(manualDestination.product) && sourceZone.GetDailyNetProduction(manualDestination.product) > 0f) {
					continue;
				}

				manualDestination.Clear();
			}

			var keepAtSourceMap = productMap[source];
			foreach(var product in productsNeededInDestination) {
				// Sources with zero or negative net production of a product never ship it.
				if (sourceZone.GetDailyNetProduction(product) <= 0f) {
					continue;
				}
				ManualDestinationSlot manualDestination;
				if (!manualDestinationManager.TryGetSlot(product, destination.logistics, out manualDestination)) {
					manualDestination = manualDestinationManager.GetOrAddSlotWithoutDestination();
					manualDestination.destination = destination.logistics;
					manualDestination.product = product;
				}

				int min;
				if (!keepAtSourceMap.TryGetValue(product, out min)) {
					min = 0;
				}
				// The source keeps its own stock target before sending; for example, with a target
				// of 35 it holds 35 units, and 0 when it has no target.
				manualDestination.minStoredAtSource = min;
			}

			HashSetPool<ProductDefinition>.Return(productsNeededInDestination);
		}
	}

}
