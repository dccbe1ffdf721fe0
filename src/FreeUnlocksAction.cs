/*
 * Uses tech points to unlock each of the personality's free unlocks that the player does not have
 * yet, then always succeeds.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Free Unlocks")]
	public class FreeUnlocksAction : AiPlayerAction {
		
		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			var techTreeAgent = state.player.Get<ITechTreeAgent>();

			foreach(var unlock in state.personality.freeUnlocks) {
				if (!techTreeAgent.IsUnlocked(unlock)) {
					techTreeAgent.UnlockSpendingPoints(unlock);
				}
			}
			return TaskStatus.Success;
		}
	}

}
