/*
 * Base for actions that make sure a recipe is unlocked: a subclass names the recipe, and each tick
 * returns Running while it is locked. While locked, it queues research for the first recipe unlock
 * asset listing it, unless that is already queued, and returns Success once the recipe is
 * unlocked.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BelnoTor {

	public abstract class UnlockRecipeAction : AiPlayerAction {

		protected abstract Recipe GetRecipeToUnlock();
	
		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			var recipeToUnlock = GetRecipeToUnlock();
			var techTreeAgent = state.player.Get<ITechTreeAgent>();
			if (!techTreeAgent.IsRecipeUnlocked(recipeToUnlock)) {
				var unlock = FindRecipeUnlock(recipeToUnlock);
				if (!techTreeAgent.research.IsEnqueuedForResearch(unlock)) {
					techTreeAgent.research.ResearchUnlock(unlock);
				}
				return TaskStatus.Running;
			}
			return TaskStatus.Success;
		}

		/// <summary>
		/// Scans every recipe-unlock asset in order and returns the first that lists the recipe, or
		/// null if none does.
		/// </summary>
		private TechTreeUnlock FindRecipeUnlock(Recipe recipe) {
			foreach(TechTreeRecipeUnlock unlock in GameData.instance.GetAssetsRO(typeof(TechTreeRecipeUnlock))) {
				foreach(var unlockRecipe in unlock.recipes) {
					if (unlockRecipe == recipe) {
						return unlock;
					}
				}
			}
			return null;
		}
	}

}
