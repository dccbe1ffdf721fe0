/*
 * Demolishes each recipe-using building whose current recipe makes nothing the AI's product goals
 * need. It first builds a set of needed products by walking each goal's main recipe down through
 * its ingredients, then tests every recipe user against that set. For each building picked, it
 * looks for the zone holding it, first in the building's own region and then in the player's other
 * owned regions, and clears that zone's cant-build cache. Afterwards the picked buildings are
 * demolished in one batch, the pooled set and list are returned, and the task reports Success.
 */
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Demolish Unused Buildings")]
	public class DemolishUnusedBuildingsAction : AiPlayerAction {

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) { 
			var player = state.player;

			// The set ends up holding every goal product plus every ingredient down its recipe
			// chain; a building is kept if any of its outputs is in it.
			var requiredProducts = HashSetPool<ProductDefinition>.Get();
			CollectRequiredProducts(state.productGoals, requiredProducts);
			
			var unusedRecipeUsers = ListPool<IDemolishable>.Get();
			foreach (var recipeUser in player.buildings.recipeUsers) {
				if (IsUnusedRecipeUser(recipeUser, requiredProducts)) {
					unusedRecipeUsers.Add(recipeUser.building);

					RegionZones zones;
					// The zone search and cache clearing only happen when the building's own
					// region has ready zones.
					if (player.zones.TryGetZonesIfReady(recipeUser.building.region, out zones)) {
						RegionZone zone;
						zones.FindBuildingZone(recipeUser.building, out zone);

						// The fallback only searches the player's other owned regions whose zones
						// exist, and it stops at the first zone that holds the building.
						if (zone == null) {
							foreach(var region in player.ownedRegions) {
								if (region != recipeUser.building.region) {
									if (!player.zones.TryGetZones(region, out zones)) {
										continue;
									}
									zones.FindBuildingZone(recipeUser.building, out zone);

									if (zone != null) {
										break;
									}
								}
							}
						}

						if (zone == null) {
							Debug.LogError("Could not find zone of '" + recipeUser.buildingName + "' for '" + player.actorName + "'!");
						} else {
							zone.ClearCantBuildCache();
						}
					}
				}
			}
			HashSetPool<ProductDefinition>.Return(requiredProducts);
			
			// Demolish.All is only called when at least one building was picked.
			if (unusedRecipeUsers.Count > 0) {
				Demolish.All(unusedRecipeUsers, player);
			}
			ListPool<IDemolishable>.Return(unusedRecipeUsers);
			
			return TaskStatus.Success;
		}
		
		private void CollectRequiredProducts(ReadOnlyList<AiProductGoal> productGoals, HashSet<ProductDefinition> requiredProducts)
		{
			foreach(var goal in productGoals)
			{
				CollectRequiredIngredients(goal.product, requiredProducts);
				requiredProducts.Add(goal.product);
			}
		}
		
		/// <summary>
		/// Recurses depth-first through the first recipe listed for each product, adding
		/// ingredients after their own sub-ingredients; for example, if goal G's recipe needs A and
		/// A's recipe needs B, the set gains B, then A, then G from the caller.
		/// </summary>
		private void CollectRequiredIngredients(ProductDefinition product, HashSet<ProductDefinition> requiredIngredients)
		{
			var originRecipes = RecipeDatabase.instance.GetRecipes(product);
			var mainOrigin = originRecipes[0];
			foreach(var product2 in mainOrigin.ingredients)
			{
				CollectRequiredIngredients(product2.definition, requiredIngredients);
				requiredIngredients.Add(product2.definition);
			}
		}

		private bool IsUnusedRecipeUser(RecipeUser recipeUser, HashSet<ProductDefinition> requiredIngredients) {
			Recipe currentRecipe = recipeUser.currentRecipe;
			// A building with no current recipe counts as unused.
			if (!currentRecipe) {
				return true;
			}
			foreach(var product in currentRecipe.result) {
				if (requiredIngredients.Contains(product.definition)) {
					return false;
				}
			}
			return true;
		}
	}

}
