/*
 * Returns Success once the player's headquarters is built and Failure if the player owns no
 * region. Otherwise it queues one HQ build in the first owned region, unless a request for that
 * building is already queued, and reports Running while it waits.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Ensure Hq")]
	public class EnsureHeadquartersAction : AiPlayerAction {
		
		public GameObject hq;

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			if (state.player.hqBuilt) {
				return TaskStatus.Success;
			}

			if (state.player.ownedRegions.count == 0) {
				return TaskStatus.Failure;
			}
			
			var buildingQueue = state.player.buildingQueue;
			// The prefab's Building component is the key that stops repeated ticks from queuing
			// duplicate HQ requests.
			var hqBuilding = hq.GetComponent<Building>();

			if (!buildingQueue.HasRequestForBuilding(hqBuilding)) {
				buildingQueue.BuildHq(state.player.ownedRegions[0]);
			}
			return TaskStatus.Running;
		}
	}

}
