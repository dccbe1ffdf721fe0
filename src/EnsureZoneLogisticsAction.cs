/*
 * Succeeds once the shared zone has a warehouse. Otherwise it queues a warehouse build for that
 * zone, unless one is already requested, and reports Running.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Ensure Zone Logistics")]
	public class EnsureZoneLogisticsAction : AiPlayerAction {
		
		public GameObject warehouse;
		public SharedRegionZone zone;

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			// The shared zone must be assigned before this task runs.
			if (zone.Value.lastWarehouse != null) {
				return TaskStatus.Success;
			}

			var buildingQueue = state.player.buildingQueue;
			var warehouseBuilding = warehouse.GetComponent<Building>();

			if (!buildingQueue.HasRequestForBuilding(warehouseBuilding)) {
				buildingQueue.BuildWarehouse(zone.Value);
			}
			return TaskStatus.Running;
		}
	}

}
