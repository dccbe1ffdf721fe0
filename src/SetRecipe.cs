/*
 * Sets the first recipe listed for the shared product on the shared producer building and
 * succeeds. It fails only when no producer is set, and it leaves buildings with no recipe user,
 * and gatherers, unchanged.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Set Recipe")]
	public class SetRecipe : AiPlayerAction {
		
		public BuildingCategory gathererCategory;
		public SharedProductDefinition product;
		public SharedBuilding producer;

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			var lastBuilt = producer.Value;
			if (lastBuilt == null) {
				return TaskStatus.Failure;
			}

			// Gatherer buildings are skipped, so their recipe is never set here.
			if (lastBuilt.recipeUser != null && !lastBuilt.category.IsInCategory(gathererCategory)) {
				var recipes = RecipeDatabase.instance.GetRecipes(product.Value);
				var recipe = recipes[0];
				lastBuilt.recipeUser.currentRecipe = recipe;
			}

			return TaskStatus.Success;
		}
	}

}
