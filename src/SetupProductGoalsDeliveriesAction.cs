/*
 * Points warehouses' manual delivery slots at contract targets and goal destinations, then clears
 * slots that no longer serve a pursued goal. The steps run in order: contracts, then goals without
 * contracts, then cleanup. For each active contract, every warehouse in every ready zone sends the
 * contract product only to the contract's target. For other goals, the last warehouse of the
 * product's production zone in the destination's region gets a slot. Cleanup leaves slots that
 * point at warehouses, or that lack a destination or product, untouched.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Setup Product Goals Deliveries")]
	public class SetupProductGoalsDeliveriesAction : AiPlayerAction {

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			SetupContractDeliveries(state.player);
			SetupShopDeliveries(state);
			ClearUnusedSlots(state);
			return TaskStatus.Success;
		}

		private void SetupContractDeliveries(AiPlayer player)
		{
			var activeContracts = player.contracts.activeContracts;
			foreach (var contract in activeContracts) {
				SetupContractDeliveries(player, contract);
			}
		}
		
		private void SetupContractDeliveries(AiPlayer player, Contract contract)
		{
			foreach(var region in player.ownedRegions) {
				RegionZones zones;
				if (player.zones.TryGetZonesIfReady(region, out zones)) {
					SetupContractDeliveries(contract, zones.industrialZone);
					SetupContractDeliveries(contract, zones.ruralZone);
				}
			}
		}
		
		private void SetupContractDeliveries(Contract contract, RegionZone zone)
		{
			foreach(var warehouse in zone.warehouses) {
				var manualDestinationManager = warehouse.GetComponent<ManualDestinationManager>();
				for(var i = manualDestinationManager.slots.Count - 1; i >= 0; i--) {
					var slot = manualDestinationManager.slots[i];
					// Example: a warehouse sending the contract product to a shop loses that slot,
					// so the product goes to the contract target instead.
					if (slot.product == contract.product && slot.destination != contract.target.logistics) {
						slot.Clear();
					}
				}
				SetupSlot(manualDestinationManager, contract.product, contract.target.logistics);
			}
		}

		private void SetupShopDeliveries(BehaviourTreeAiPlayerBrainState state) {
			var contracts = state.player.contracts;
			foreach(var goal in state.productGoals) {

				var product = goal.product;
				// Products under contract are already routed by the contract step.
				if (contracts.HasContract(product)) {
					continue;
				}

				var destination = goal.destination;
				RegionZone zone;
				if (state.player.zones.TryGetProductionZone(destination.building.region, product, out zone)) {
					var source = zone.lastWarehouse;
					if (source != null) {
						SetupSlot(source.building.manualDestinations, product, destination.logistics);
					}
				}
			}
		}
		
		/// <summary>
		/// Adds a slot only when no slot for this product and destination exists, so repeated runs
		/// create no duplicates.
		/// </summary>
		private void SetupSlot(ManualDestinationManager manualDestinations, ProductDefinition product, BuildingLogistics destinaton) {
			if (manualDestinations.HasSlot(product, destinaton)) {
				return;
			}
			var manualDestinationSlot = manualDestinations.GetOrAddSlotWithoutDestination();
			manualDestinationSlot.product = product;
			manualDestinationSlot.destination = destinaton;
		}
		
		private void ClearUnusedSlots(BehaviourTreeAiPlayerBrainState state) {
			foreach(var region in state.player.ownedRegions) {
				RegionZones zones;
				if (state.player.zones.TryGetZonesIfReady(region, out zones)) {
					ClearUnusedSlots(state, zones.industrialZone);
					ClearUnusedSlots(state, zones.ruralZone);
				}
			}
		}

		private void ClearUnusedSlots(BehaviourTreeAiPlayerBrainState state, RegionZone zone)
		{
			foreach(var warehouse in zone.warehouses) {
				var manualDestinationManager = warehouse.building.manualDestinations;
				for(var i = manualDestinationManager.slots.Count - 1; i >= 0; i--) {
					var slot = manualDestinationManager.slots[i];
					// Slots to warehouses are skipped here, as are slots without a valid
					// destination and product.
					if (!slot.hasValidDestinationAndProduct || slot.destination.GetComponent<Warehouse>() != null) {
						continue;
					}

					// Any remaining slot whose product and destination match no pursued goal is
					// cleared.
					if (!state.IsPursuingProductGoal(slot.product, slot.destination)) {
						slot.Clear();
					}
				}
			}
		}
	}
}
