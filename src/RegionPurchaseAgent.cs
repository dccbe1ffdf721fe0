/*
 * Moves a region from one actor to another. TransferRegionOwnership checks the current permit
 * owner and the buyer's funds, pays the seller and transfers the permit. It then calls the seller
 * agent's OnRegionSold, which hands over the region's buildings, with their tech, and its network
 * tiles. Last it calls the buyer agent's OnRegionPurchased, which takes over the settlement's
 * delivery and advancement contracts. Both hooks are virtual, so subclasses extend them and call
 * the base.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class RegionPurchaseAgent : ActorComponent
	{
		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory billCategory;

		public float assetsValueMultiplier = 0.75f;

		protected virtual void OnRegionSold(Region region, IActor oldOwner, IActor newOwner)
		{
			TransferBuildingsOwnership(region, oldOwner, newOwner);
			TransferNetworkTilesOwnership(region, oldOwner, newOwner);
		}
		
		protected void TransferBuildingsOwnership(Region region, IActor oldOwner, IActor newOwner)
		{
			// The loop runs over a copy, so it is unaffected if ChangeOwner alters
			// oldOwner.buildings.
			foreach (Building building in new List<Building>(oldOwner.buildings))
			{
				if (building.region != region)
					continue;

				AcquireTechForBuilding(building, newOwner);
				building.ChangeOwner(newOwner);
			}
		}

		private void AcquireTechForBuilding(Building building, IActor actor)
		{
			// Only buildings with a recipe user unlock tech: the building's unlock chain and the
			// first unlock listed for its current recipe.
			if (!building.recipeUser) return;

			TechTreeBuildingUnlock buildingUnlock = TechTreeManager.instance.GetUnlockForBuilding(building.prefab);
			actor.techTree.UnlockChain(buildingUnlock);

			TechTreeRecipeUnlock recipeUnlock =
				TechTreeManager.instance.GetUnlocksForRecipe(building.recipeUser.currentRecipe)[0];
			actor.techTree.UnlockChain(recipeUnlock);
		}

		private static void TransferNetworkTilesOwnership(Region region, IActor oldOwner, IActor newOwner)
		{
			foreach (ConnectivityNetwork network in ConnectivityNetworkManager.instance.networkEntities)
			{
				ConnectivityNetworkLayer layer = network.realityLayer;

				const int threadCount = 4;
				Parallel.For(threadCount, iteration =>
				{
					ReadOnlyList<int> tiles = region.tiles;

					// Each of the 4 iterations takes one chunk: 10 tiles give chunkSize 3 and
					// ranges 0-3, 3-6, 6-9 and 9-10, the last clamped by Min. With 2 tiles,
					// iterations 2 and 3 get empty ranges.
					int chunkSize = Mathf.CeilToInt((float) tiles.count / threadCount);
					int indexFrom = iteration * chunkSize;
					int indexTo = Mathf.Min((iteration + 1) * chunkSize, tiles.count);

					for (int tileIdx = indexFrom; tileIdx < indexTo; ++tileIdx)
					{
						int tile = region.tiles[tileIdx];

						// Only tiles present on the layer and still owned by the seller change
						// owner; tiles owned by others are left alone.
						if (layer.At(tile) && System.Object.Equals(layer.GetOwner(tile), oldOwner))
							layer.SetOwner(tile, newOwner);
					}
				});
			}
		}

		protected virtual void OnRegionPurchased(Region region, IActor oldOwner, IActor newOwner)
		{
			// The settlement's current delivery contract, if any, passes to the buyer.
			ISettlementContractsManager contracts = region.settlement?.contracts;

			if (contracts?.currentContract != null)
			{
				Debug.Log("Bought region with active delivery contract.");
				newOwner.contracts.TransferContract(contracts.currentContract);
				Debug.Log("Accepted delivery contract.");
			}

			SettlementAdvancement advancement = region.settlement?.advancement;

			if (advancement != null)
			{
				// Every advancement contract of the settlement is transferred; the counts only
				// feed the log lines.
				int activeFound = advancement.contracts.Count;

				if (activeFound > 0)
				{
					Debug.Log($"Bought region with {activeFound} active advancement contracts.");

					int transferred = 0;
					foreach (AdvancementContract contract in advancement.contracts)
					{
						newOwner.contracts.TransferContract(contract);
						++transferred;
					}

					Debug.Log($"Accepted {transferred} advancement contracts.");
				}
			}
		}

		public static bool TransferRegionOwnership(Region region, IActor actor, int cost)
		{
			IActor oldOwner = PermitManager.instance.GetPermitOwner(region);

			if (oldOwner == null)
			{
				Debug.LogError("Attempted to purchase region with no owner!");
				return false;
			}

			RegionPurchaseAgent oldRegionAgent = oldOwner.Get<RegionPurchaseAgent>();

			// check if purse has enough money and pay actor (evaluate should make sure it's in an affordable amount)
			if (cost > 0 && !actor.money.CanPayWithoutGoingNegative(cost))
			{
				Debug.LogError("Attempted to purchase region that cannot be afforded!");
				return false;
			}

			RegionPurchaseAgent newRegionAgent = actor.Get<RegionPurchaseAgent>();

			if (cost > 0)
				MoneyManager.instance.EasyMoneySend(
					actor.money, oldOwner.money, cost, newRegionAgent.billCategory);

			// The permit moves before the hooks, so GetPermitOwner already returns the buyer
			// inside them.
			PermitManager.instance.TransferPermit(region, actor);

			// The seller's hook runs before the buyer's.
			oldRegionAgent.OnRegionSold(region, oldOwner, actor);
			newRegionAgent.OnRegionPurchased(region, oldOwner, actor);

			return true;
		}
	}
}
