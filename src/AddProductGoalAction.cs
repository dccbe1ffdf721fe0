using System.Linq;
using BehaviorDesigner.Runtime.Tasks;

namespace BelnoTor {

	[TaskName("Add Product Goal")]
	public class AddProductGoalAction : AiPlayerAction {

		public SharedAiProductGoal result;

		/// <summary>
		/// Adds a goal for each of the player's contracts whose product it can make and does not
		/// hate; when no goal is pursued then, one for a product that a shop in the player's regions
		/// sells. The first goal pursued goes to the result; fails when there is none.
		/// </summary>
		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			var player = state.player;
			foreach (var contract in player.contracts.activeContracts) {
				if (CanMake(player, contract.product)) {
					state.TryAddProductGoal(contract.product, contract.target.logistics, false);
				}
			}
			if (state.productGoals.count == 0) {
				foreach (var building in BuildingManager.instance.buildingsList) {
					var shop = building.GetComponent<Shop>();
					if (shop == null || !player.ownedRegions.Contains(building.region)) {
						continue;
					}
					foreach (var product in shop.sold) {
						if (CanMake(player, product) && state.TryAddProductGoal(product, building.logistics, true)) {
							break;
						}
					}
				}
			}

			result.Value = state.productGoals.count > 0 ? state.productGoals[0] : null;
			return result.Value != null ? TaskStatus.Success : TaskStatus.Failure;
		}

		public static bool CanMake(AiPlayer player, ProductDefinition product) {
			return RecipeDatabase.instance.GetOriginsOfProduct(product).count > 0 && !player.HatesProduct(product);
		}
	}

}
