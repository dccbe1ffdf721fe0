using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BelnoTor {

	[TaskName("Get Next Product")]
	public class GetNextProductAction : AiPlayerAction {

		public SharedAiProductGoal productGoal;
		public SharedProductDefinition product;
		public SharedProductDefinition parentProduct;

		/// <summary>
		/// The next product of the goal's chain that the player's zones make no more of than they
		/// use, ingredients (of each product's first recipe) before the product they go into, with
		/// the product it goes into as parent; fails when the whole chain is made.
		/// </summary>
		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			ProductDefinition next, parent;
			if (!TryFindShortProduct(state.player, productGoal.Value.product, null, out next, out parent)) {
				product.Value = null;
				parentProduct.Value = null;
				return TaskStatus.Failure;
			}
			product.Value = next;
			parentProduct.Value = parent;
			return TaskStatus.Success;
		}

		private static bool TryFindShortProduct(AiPlayer player, ProductDefinition candidate, ProductDefinition candidateParent, out ProductDefinition next, out ProductDefinition parent) {
			var recipes = RecipeDatabase.instance.GetRecipes(candidate);
			if (recipes.count > 0) {
				foreach (var ingredient in recipes[0].ingredients) {
					if (TryFindShortProduct(player, ingredient.definition, candidate, out next, out parent)) {
						return true;
					}
				}
			}

			next = candidate;
			parent = candidateParent;
			float production = player.zones.GetDailyProduction(candidate);
			return production < 0f || Mathf.Approximately(production, 0f);
		}
	}

}
