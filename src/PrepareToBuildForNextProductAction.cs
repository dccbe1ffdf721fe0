/*
 * Chooses what building to place, and in which zone, so the player can produce the shared product
 * for a goal, and writes the building, any module owner and the zone to shared variables. Eligible
 * zones come from the player's owned regions, and regions lacking a needed raw resource are
 * skipped. They are sorted to favour the goal's region, then the parent product's production zone
 * for raw resources, then closeness. A module recipe is tried first in the parent's production
 * zone, then in eligible zones, before falling back to the first zone able to build the recipe.
 * When no producer is found, the goal may be put on hold, and the task fails.
 */
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {

	[TaskCategory("Rise of Industry")]
	[TaskName("Prepare To Build For Next Product")]
	public class PrepareToBuildForNextProductAction : AiPlayerAction {
		
		public ProductCategory rawResourceCategory;
		public SharedAiProductGoal productGoal;
		public SharedRegionZone productGoalZone;
		public SharedProductDefinition product;
		public SharedProductDefinition parentProduct;

		public SharedBuilding whatToBuild;
		public SharedBuilding moduleOwner;
		public SharedRegionZone whereToBuild;

		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			// Outputs are reset first because the final producer check reads them, so a failed run
			// leaves them null.
			whatToBuild.Value = null;
			moduleOwner.Value = null;
			whereToBuild.Value = null;

			bool isGoal = product.Value == productGoal.Value.product;
			bool isRawResource = product.Value.category.IsInCategory(rawResourceCategory);
			// Example: a raw resource that is not the goal may use any industrial or rural zone,
			// while a raw goal product or any processed product may only use the production zone
			// for that product.
			bool shouldAddConstructionAtFinalProduction = isGoal || !isRawResource;

			var eligibleZones = ListPool<RegionZone>.Get();
			foreach(var region in state.player.ownedRegions) {
				if (isRawResource && !region.IsResourceAvailable(product.Value)) {
					continue;
				}
				if (shouldAddConstructionAtFinalProduction) {
					RegionZone zone;
					if (state.player.zones.TryGetProductionZone(region, product.Value, out zone)) {
						eligibleZones.Add(zone);
					}
				} else {
					RegionZones zones;
					if (state.player.zones.TryGetZonesIfReady(region, out zones)) {
						eligibleZones.Add(zones.industrialZone);
						eligibleZones.Add(zones.ruralZone);
					}
				}
			}
			if (eligibleZones.Count == 0) {
				ListPool<RegionZone>.Return(eligibleZones);
				return TaskStatus.Failure;				
			}

			SortZones(state, isRawResource, eligibleZones);

			var origins = RecipeDatabase.instance.GetOriginsOfProduct(product.Value);
			// Only the first origin recipe is ever considered.
			var origin = origins[0];

			if (origin.moduleOwner != null) {
				RegionZone productionZone;
				// Falls back to the goal's own zone when there is no parent product or the parent
				// has no production zone in the goal's region.
				if (parentProduct.Value == null || !state.player.zones.TryGetProductionZone(productGoalZone.Value.region, parentProduct.Value, out productionZone)) {
					productionZone = productGoalZone.Value;
				}

				ModuleOwner modulePosition;
				// Module placement is tested against the zone's last warehouse, and modulePosition
				// supplies the building that will own the new module.
				if (productionZone.CanBuildModule(origin, productionZone.lastWarehouse, out modulePosition)) {
					whatToBuild.Value = origin.moduleOwner.modulePrefab;
					moduleOwner.Value = modulePosition.building;
					whereToBuild.Value = productionZone;
				} else if (isRawResource && productionZone.CanBuild(origin)) {
					whatToBuild.Value = origin;
					whereToBuild.Value = productionZone;
				} else {
					// Eligible zones are scanned in sorted order, so the best-ranked zone with
					// room for the module wins.
					foreach(var zone in eligibleZones) {
						if (zone.CanBuildModule(origin, zone.lastWarehouse, out modulePosition)) {
							whatToBuild.Value = origin.moduleOwner.modulePrefab;
							moduleOwner.Value = modulePosition.building;
							whereToBuild.Value = zone;
							break;
						}
					}
				}
			} 

			// Reached when the origin has no module owner or no module slot was found; the origin
			// itself is placed in the first sorted zone that can build it.
			if (whatToBuild.Value == null) {
				foreach(var zone in eligibleZones) {
					if (zone.CanBuild(origin)) {
						whatToBuild.Value = origin;
						whereToBuild.Value = zone;
						break;
					}
				}
			}

			ListPool<RegionZone>.Return(eligibleZones);

			var producerFound = whatToBuild.Value != null && whereToBuild.Value != null;
			// A goal is only put on hold when it allows that, or when the player's daily
			// production of it is zero or negative.
			if (!producerFound && CanPutGoalOnHold(state.player, productGoal.Value)) {
				this.state.Value.PutProductGoalOnHold(productGoal.Value);
			}

			return producerFound ? TaskStatus.Success : TaskStatus.Failure;
		}

		private void SortZones(BehaviourTreeAiPlayerBrainState state, bool isRawResource, List<RegionZone> zones) {
			var productionRegion = productGoalZone.Value.region;
			var productionZoneCenter = productGoalZone.Value.center;
			zones.Sort((zone, otherZone) => {
				var region = zone.region;
				var otherRegion = otherZone.region;

				// Zones in the goal's region always sort ahead of zones in other regions.
				if (region == productionRegion && otherRegion != productionRegion) {
					return -1;
				}
				if (region != productionRegion && otherRegion == productionRegion) {
					return 1;
				}
				
				// For raw resources with a parent, a zone that is the parent product's production
				// zone in its own region sorts first.
				if (isRawResource && parentProduct.Value != null) {
					RegionZone parentZone;
					state.player.zones.TryGetProductionZone(region, parentProduct.Value, out parentZone);
					RegionZone otherParentZone;
					state.player.zones.TryGetProductionZone(otherRegion, parentProduct.Value, out otherParentZone);

					if (zone == parentZone && otherZone != otherParentZone) {
						return -1;
					}
					if (zone != parentZone && otherZone == otherParentZone) {
						return 1;
					}
				}


				// Remaining ties are broken by squared distance to the goal zone's centre, nearest
				// first.
				var distance = Tile.DistanceSq(zone.center, productionZoneCenter);
				var otherDistance = Tile.DistanceSq(otherZone.center, productionZoneCenter);
				return distance.CompareTo(otherDistance);
			});
		}

		private bool CanPutGoalOnHold(AiPlayer player, AiProductGoal goal) {
			if (goal.canBePutOnHold) {
				return true;
			}
			var dailyProduction = player.zones.GetDailyProduction(goal.product);
			// Mathf.Approximately treats tiny values such as 0.0000001 as zero, so near-zero
			// production also allows a hold.
			return Mathf.Approximately(dailyProduction, 0f) || dailyProduction < 0f;
		}
	}

}
