/*
 * Connects a newly placed building to the last warehouse of the zone it was built in. Buildings
 * with neither a recipe user nor a module are left alone, and so are modules without a recipe
 * user. A building in warehouse range becomes a client of that warehouse with one cycle. An
 * out-of-range gatherer instead loses warehouse input and gets one manual slot per recipe output
 * pointing at the warehouse, while any other out-of-range building only logs an error.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Setup Transport")]
	public class SetupTransportAction : AiPlayerAction {
		
		public BuildingCategory gathererCategory;
		public SharedAiProductGoal productGoal;
		public SharedRegionZone productionZone;
		public SharedBuilding lastBuilt;
		public SharedRegionZone lastBuiltZone;

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			var built = lastBuilt.Value;
			if (built.recipeUser == null && built.module == null) {
				return TaskStatus.Success;
			}

			var lastBuiltWarehouse = lastBuiltZone.Value.lastWarehouse;

			if (built.recipeUser != null) {
				var recipe = built.recipeUser.currentRecipe;
				SetupManualDestinationsAndAwh(lastBuiltWarehouse, recipe);
			}
			return TaskStatus.Success;
		}

		private void SetupManualDestinationsAndAwh(Warehouse warehouse, Recipe recipe) {
			var built = lastBuilt.Value;
			if (!warehouse.IsWithinRange(built.tile)) {
				if (!built.category.IsInCategory(gathererCategory)) {
					Debug.LogError("Built '" + built.buildingName + "' outside of warehouse range!");
					return;
				}
				// Only the AllowWarehouseInput bit is cleared; the other option bits stay as they
				// were.
				built.logistics.options &= ~LogisticsUserOptions.AllowWarehouseInput;
				var manualDestinationManager = built.GetComponent<ManualDestinationManager>();
				foreach(var product in recipe.result) {
					// Each output product gets its own slot, so a recipe with two outputs adds two
					// slots.
					var manualDestination = manualDestinationManager.GetOrAddSlotWithoutDestination();
					manualDestination.product = product.definition;
					manualDestination.destination = warehouse.logistics;
				}
			} else {
				// The warehouse client is only set when the building has an IWarehouseClient
				// component.
				var warehouseClient = built.GetComponent<IWarehouseClient>();
				if (warehouseClient != null) {
					warehouseClient.cycles = 1;
					warehouseClient.warehouse = warehouse;
				}
			}
		}
	}

}
