/*
 * Drives housing growth for a settlement. ExpandUrbanArea queues house builds, plus decorations
 * for the lowest tier, and each successful build goes to ResidentialBlockPlanner, which may ring
 * it with a road block. As a placement decorator, it rejects tiles beside build-blocked tiles or
 * road intersections unless they lie in a block. For residential prefabs it suggests block tiles
 * whose pollution is below the growth limit. Block tiles are copied into a serialized list on save
 * and pushed back into the planner after load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace BelnoTor {
[SavegameEntityComponent()]
public class SettlementUrbanPlanner : SettlementBehaviour, ISettlementUrbanPlanner, IPlacementFinderDecorator {
	[GameDataObjectProperty(typeof(BuildingCategory))]
	public BuildingCategory residentialCategory;

	[GameDataObjectProperty(typeof(BuildingTag))]
	public BuildingTag housesTag;

	private SettlementDecorationConfig[] decorations => settlement.type.decorations;

	private ActorBuildingQueue _buildingQueue;
	private ResidentialBlockPlanner _blockPlanner;

	[SavegameSerialized]
	private List<int> _savegameBlockTiles;

	public bool ValidateTile(int tile) {
		if (IsResidentialBlockTile(tile)) {
			return true;
		}
		return !MayBlockFurtherExpansion(tile);
	}

	public bool IsResidentialBlockTile(int tile) {
		return _blockPlanner.IsResidentialBlockTile(tile);
	}

	public bool CanPlaceBlockAroundBuilding(Building prefab, int tile, Direction rotation) {
		return _blockPlanner.CanPlaceBlockAroundBuilding(prefab, tile, rotation);
	}

	public List<int> TryGetBlockPath(Building prefab, int tile, Direction direction, List<int> preAlloc = null) {
		return _blockPlanner.TryGetBlockPath(prefab, tile, direction, preAlloc);
	}

	public void ExpandUrbanArea(int count = 1, SettlementTier tier = null) {
		if (count <= 0) {
			throw new ArgumentOutOfRangeException(nameof(count));
		}
		tier = tier ?? settlement.tier;
		for (var i = 0; i < count; i++) {
			// Decorations are requested only for a tier without a previous tier. The whole batch
			// size is passed so spacing can be spread across the batch.
			if (tier.previousTier == null) {
				RequestDecorations(count, i);
			}
			_buildingQueue.RequestBuilding(ChooseHousePrefab(tier), settlement.placementContext, OnBuilt);
		}
	}

	public List<int> GetResidentialBlockTiles(List<int> preAlloc = null) {
		return _blockPlanner.GetResidentialBlockTiles(preAlloc);
	}

	private void RequestDecorations(int houseCount, int houseIndex) {
		// Counts the houses requested in this batch plus the settlement's existing houses that
		// carry housesTag.
		var housesCount = houseCount + settlement.buildings.Count(housesTag);
		
		foreach (var config in decorations) {
			if (config.prefabs.Length == 0) {
				throw new InvalidOperationException();
			}
			var prefabsCount = 0;
			foreach (var prefab in config.prefabs) {
				prefabsCount += settlement.buildings.Count(prefab);
			}

			// For example, density 0.2 with 25 houses gives floor(5) minus 3 existing decorations,
			// so 2 are wanted. With a batch of 10 the spacing is 10 / 2 = 5, so the houses at
			// indices 4 and 9 each request one.
			var desiredCount = Mathf.FloorToInt(config.density * housesCount) - prefabsCount;
			if (desiredCount <= 0) {
				// Already the desired count.
				continue;
			}
			var spacing = Mathf.Max(1, houseCount / desiredCount);
			if ((houseIndex + 1) % spacing != 0) {
				// Within the spacing for this house.
				continue;
			}
			var decorationPrefab = config.prefabs[UnityEngine.Random.Range(0, config.prefabs.Length)];
			_buildingQueue.RequestBuilding(decorationPrefab, settlement.placementContext, OnBuilt);
		}
	}

	private Building ChooseHousePrefab(SettlementTier tier) {
		return Utils.RandomItem(settlement.type.GetHousePrefabs(tier), true);
	}

	public void OnSavegameSerialize() {
		// A new list is built on each save, and the pooled copy from the planner is returned
		// afterwards.
		_savegameBlockTiles = new List<int>();
		var residentialBlockTiles = GetResidentialBlockTiles();
		foreach (var tile in residentialBlockTiles) {
			_savegameBlockTiles.Add(tile);
		}
		ListPool<int>.Return(residentialBlockTiles);
	}

	public void AfterSavegameLoad() {
		// Expects the list written by OnSavegameSerialize, and clears it afterwards.
		foreach (var tile in _savegameBlockTiles) {
			_blockPlanner.ForceAddResidentialBlockTile(tile);
		}
		_savegameBlockTiles = null;
	}

	private bool MayBlockFurtherExpansion(int tile) {
		for (var i = 0; i < 4; i++) {
			var neighborTile = tile + Tile.dir4[i];
			if (ManagerBehaviour<World>.instance.block.IsBlocked(neighborTile, BlockReason.CantBuildNetwork)) {
				return true;
			}
			// Intersections cause some visual artifacts in residential block corners.
			// To avoid this, we simply do not pick those tiles.
			if (IsRoadIntersection(neighborTile)) {
				return true;
			}
		}
		return false;
	}

	private bool IsRoadIntersection(int tile) {
		var roadNetwork = ConnectivityNetworks.Road;
		if (!roadNetwork.At(tile)) {
			return false;
		}
		var w = roadNetwork.At(tile + Tile.dir4[0]);
		var n = roadNetwork.At(tile + Tile.dir4[1]);
		var e = roadNetwork.At(tile + Tile.dir4[2]);
		var s = roadNetwork.At(tile + Tile.dir4[3]);
		// True only when two consecutive dir4 neighbours are both road. A tile with road only at
		// dir4 entries 0 and 2 does not count.
		return (w && n) || (n && e) || (e && s) || (s && w);
	}

	private void OnBuilt(BuildingQueueRequestHandledDelegateArgs args) {
		// Failed requests have no building, so no block is planned for them.
		if (args.state == BuildingQueueRequestState.FAILED) {
			return;
		}
		_blockPlanner.TryPlaceBlockAroundBuilding(args.building);
	}

	protected override void Awake() {
		_buildingQueue = GetComponent<ActorBuildingQueue>();
		_blockPlanner = GetComponent<ResidentialBlockPlanner>();
		base.Awake();
	}

#region DEBUG
	[ContextMenu("Build 100 T1 houses")]
	private void BuildTierOneHouses() {
		// Only this debug path goes through ExpandUrbanArea. BuildHouses passes no callback, so
		// its houses get no decorations or blocks.
		ExpandUrbanArea(100, FindTier(0));
	}

	[ContextMenu("Build 50 T2 houses")]
	private void BuildTierTwoHouses() {
		BuildHouses(50, FindTier(1));
	}

	[ContextMenu("Build 10 T3 houses")]
	private void BuildTierTrheeHouses() {
		BuildHouses(10, FindTier(2));
	}

	private SettlementTier FindTier(int tierId) {
		return GameData.instance.GetAssetsRO(typeof(SettlementTier))
			.Cast<SettlementTier>()
			.FirstOrDefault(x => x.tierId == tierId);
	}

	private void BuildHouses(int count, SettlementTier tier) {
		for (var i = 0; i < count; i++) {
			_buildingQueue.RequestBuilding(ChooseHousePrefab(tier), settlement.placementContext, null);
		}
	}
#endregion DEBUG

	public void GetSuggestedTiles(Building prefab, PlacementContext context, IActor owner, List<int> suggestedTiles) {
		if (!prefab.category.IsInCategory(residentialCategory)) {
			return;
		}

		var residentialBlockTiles = GetResidentialBlockTiles();
		foreach (var tile in residentialBlockTiles) {
			// Block tiles at or above the growth config's pollution limit are not suggested.
			if (ManagerBehaviour<PollutionManager>.instance.GetPollution(tile) < config.growth.maxAllowedPollution) {
				suggestedTiles.Add(tile);
			}
		}

		ListPool<int>.Return(residentialBlockTiles);
	}
}
}
