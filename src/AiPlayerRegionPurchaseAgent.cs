using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace BelnoTor
{
	[SavegameEntityComponent]
	public class AiPlayerRegionPurchaseAgent : RegionPurchaseAgent
	{
		[SavegameSerialized]
		private Region _regionBeingCleared;


		/// <summary>
		/// The roll accepts when it is at or below this value, so 0.8 means about an 80% acceptance
		/// rate.
		/// </summary>
		[UsedImplicitly, Range(0f, 1f)]
		public float acceptPurchaseOfferChance = 0.8f;

		public int permitPurchaseCooldown = 90;

		public bool EvaluatePermitPurchaseOffer(Region region, IActor actor, int offeredAmount)
		{
			// should never happen if the player follows the rules,
			// but we need to anyway because no game mechanic prevents AIPlayers
			// from calling this method for any region
			if (region.permitPurchaseCooldown > 0)
			{
				Debug.LogError("Attempted to purchase permit while region was still in cooldown!");
				return false;
			}

			// Only the current permit owner can sell the region.
			if (PermitManager.instance.GetPermitOwner(region) != this.actor)
			{
				Debug.LogError("Attempted to purchase permit from incorrect actor!");
				return false;
			}

			// A refusal for the HQ, for contracts or for the chance roll still starts the
			// cooldown, so the same region cannot be asked about again straight away.
			if (((IPlayer) this.actor).hq?.region == region)
			{
				CooldownPermitPurchase(region);

				Debug.Log(
					$"'{this.actor.actorName}' refused to sell permit to '{actor.actorName}' for '{region.regionName}'" +
					" because its HQ is in it.");
				return false;
			}

			if (HasActiveContractsInRegion(region))
			{
				CooldownPermitPurchase(region);

				Debug.Log($"'{this.actor.actorName}' refused to sell permit to '{actor.actorName}' for '{region.regionName}'" +
				          " because it was handling a contract in it.");
				return false;
			}

 			// The world's deterministic random generator is used so the outcome is the same across
 			// replays and saves.
 			double chance = World.instance.deterministicRandom.NextDouble();

            if (chance > acceptPurchaseOfferChance)
            {
	            CooldownPermitPurchase(region);
	            
	            Debug.Log($"'{this.actor.actorName}' refused to sell permit to '{actor.actorName}' for '{region.regionName}'" +
	                      $" because the generated value {chance:P} was above the {acceptPurchaseOfferChance:P} threshold.");
                return false;
            }

			return TransferRegionOwnership(region, actor, offeredAmount);
		}

		private void CooldownPermitPurchase(Region region)
		{
			region.permitPurchaseCooldown = permitPurchaseCooldown;
		}

		private bool HasActiveContractsInRegion(Region region)
		{
			foreach (Contract contract in actor.contracts.activeContracts)
			{
				if (contract.target.building.region == region)
					return true;
			}
			
			return false;
		}

		[UsedImplicitly]
		public int scannedTilesPerFrame = 100;

		[UsedImplicitly]
		public int maxDemolishablesPerFrame = 5;

		/// <summary>
		/// Supply routes into this region's warehouses are cleared before buildings pass to the
		/// buyer and before the region is dropped from the AI's zones, while the zones can still be
		/// found.
		/// </summary>
		protected override void OnRegionSold(Region region, IActor oldOwner, IActor newOwner)
		{
			AiPlayer aiPlayer = (AiPlayer) actor;

			if (aiPlayer.zones.TryGetZonesIfReady(region, out RegionZones zones))
			{
				ClearDestinationsToRegionZone(zones.industrialZone);
				ClearDestinationsToRegionZone(zones.ruralZone);
			}

			base.OnRegionSold(region, oldOwner, newOwner);

			aiPlayer.RemoveRegion(region);
		}

		private void ClearDestinationsToRegionZone(RegionZone zone)
		{
			foreach (Warehouse warehouse in zone.warehouses)
				ClearDestinationsToWarehouse(warehouse);
		}

		private void ClearDestinationsToWarehouse(Warehouse warehouse)
		{
			AiPlayer aiPlayer = (AiPlayer) actor;

			// Warehouses in the sold region are skipped, because their routes leave with the
			// region.
			foreach (Region region in aiPlayer.ownedRegions)
			{
				if (region == warehouse.building.region ||
				    !aiPlayer.zones.TryGetZonesIfReady(region, out RegionZones zones)) continue;

				ClearZoneWarehousesDestinations(zones.industrialZone, warehouse);
				ClearZoneWarehousesDestinations(zones.ruralZone, warehouse);
			}
		}

		private static void ClearZoneWarehousesDestinations(RegionZone zone, Warehouse targetWarehouse)
		{
			foreach (Warehouse warehouse in zone.warehouses)
			{
				var manualDestinationManager = warehouse.GetComponent<ManualDestinationManager>();

				// iterate in inverse because clearing slots will affect following indices
				for (int i = manualDestinationManager.slots.Count - 1; i >= 0; --i)
				{
					if (manualDestinationManager.slots[i].destination == targetWarehouse.logistics)
						manualDestinationManager.ClearSlot(i);
				}
			}
		}

		protected override void OnRegionPurchased(Region region, IActor oldOwner, IActor newOwner)
		{
			base.OnRegionPurchased(region, oldOwner, newOwner);
			ClearRegion(region);
		}

		private void ClearRegion(Region region)
		{
			StartCoroutine(ClearRegionAsync(region));
		}

		private IEnumerator ClearRegionAsync(Region region)
		{
			// cache region being freed just in case game is saved during
			// operation, so it can resume after balancing is done on load
			_regionBeingCleared = region;

			yield return StartCoroutine(DemolishEverything(region));

			((AiPlayer) actor).AddRegion(region);
			_regionBeingCleared = null;
		}

		private IEnumerator DemolishEverything(Region region)
		{
			var tiles = ListPool<int>.Get();
			var demolishables = ListPool<IDemolishable>.Get();

			// There are two passes, so things uncovered or left behind by the first pass are
			// picked up in the second.
			for (int iter = 0; iter < 2; ++iter)
			{
				int tilesLeft = region.tiles.count;
				foreach (int tile in region.tiles)
				{
					tiles.Add(tile);
					bool lastTile = --tilesLeft == 0;

					// Tiles are handled in batches of scannedTilesPerFrame, with one yield per
					// batch; the pass's last tile ends the last, partial batch.
					if (tiles.Count >= scannedTilesPerFrame || lastTile)
					{
						DemolishManager.instance.GetDemolishables(actor, tiles, demolishables);
						tiles.Clear();

						// do not demolish resource nodes because that would destroy all natural resources in AiPlayer owned regions
						for (int i = demolishables.Count - 1; i >= 0; --i)
						{
							if (demolishables[i] is ResourceNodeDemolishable)
								demolishables.RemoveAt(i);
						}

						// Demolishing waits while the game is paused.
						while (SpeedControls.instance.isPaused)
							yield return null;

						// Demolishing happens when at least maxDemolishablesPerFrame items have
						// built up, and the leftovers carry over to the next batch or, at the
						// pass's last tile, are demolished.
						if (demolishables.Count >= maxDemolishablesPerFrame || lastTile)
						{
							Demolish.All(demolishables, actor);
							demolishables.Clear();
						}

						yield return null;
					}
				}
			}

			ListPool<IDemolishable>.Return(demolishables);
			ListPool<int>.Return(tiles);

			yield break;
		}


		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);

			if (isLoadedFromSavegame && _regionBeingCleared != null)
				ClearRegion(_regionBeingCleared);
		}
	}
}
