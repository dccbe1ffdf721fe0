/*
 * Hands the base unlock logic the first recipe listed for the shared product, so research targets
 * the unlock containing that recipe.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Unlock Next Product")]
	public class UnlockNextProductAction : UnlockRecipeAction {

		public SharedProductDefinition product;

		protected override Recipe GetRecipeToUnlock() {
			var originRecipes = RecipeDatabase.instance.GetRecipes(product.Value);
			var mainOrigin = originRecipes[0];
			return mainOrigin;
		}
	}

}
