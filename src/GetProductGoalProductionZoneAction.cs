/*
 * Finds the zone that produces the shared goal's product in the region of the goal's destination
 * building. It writes that zone to the shared result and succeeds; if there is no such zone it
 * fails.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Get Product Goal Production Zone")]
	public class GetProductGoalProductionZoneAction : AiPlayerAction {
		
		public SharedAiProductGoal productGoal;
		public SharedRegionZone result;

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			var destinationRegion = productGoal.Value.destination.building.region;
			var product = productGoal.Value.product;
				
			RegionZone producingZone;
			if (!state.player.zones.TryGetProductionZone(destinationRegion, product, out producingZone)) {
				// Clearing the result stops a zone from an earlier run from reaching later tasks.
				result.Value = null;
				return TaskStatus.Failure;
			}
			
			result.Value = producingZone;
			return TaskStatus.Success;
		}
	}

}
