/*
 * Tracks a house's share of the settlement population. Capacity is set when the house is built,
 * from the settlement's tier and the footprint area, subtracted when the house is killed or
 * demolished, and added back on resurrection. Before placement, it demolishes any buildings
 * already standing on the footprint tiles.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor {
[SavegameEntityComponent]
public class ResidentialBuilding : BuildingBehaviour, IBuildingWillBeBuiltCallbackReceiver, IBuildingBuiltCallbackReceiver, IBuildingCreatedCallbackReceiver, IKillable {
	[SavegameSerialized] private SettlementTier _tier;
	[SavegameSerialized] private bool _isDead;

	[SavegameSerialized]
	public int capacity;

	public bool isDead => _isDead;
	public SettlementTier tier => _tier;

	public void OnWillBeBuilt(IActor owner, Building prefab, int x, int y, Direction rotation) {
		var demolishables = ListPool<IDemolishable>.Get();
		var tiles = ListPool<int>.Get();
		building.topology.GetAffectedTiles(Tile.GetIndex(x, y), rotation, tiles);
		foreach (var tile in tiles) {
			if (ManagerBehaviour<BuildingManager>.instance.TryGetBuilding(tile, out var creep) &&
			    !demolishables.Contains(creep)) {
				demolishables.Add(creep);
			}
		}
		Demolish.All(demolishables, owner);
		ListPool<int>.Return(tiles);
		ListPool<IDemolishable>.Return(demolishables);
	}

	public void Kill() {
		// The dead flag stops a second kill from subtracting population twice.
		if (_isDead) {
			return;
		}
		settlement.growth.ChangePopulation(-capacity);
		_isDead = true;
		ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new ResidentialBuildingDeathEvent(building));
	}

	public void Resurrect() {
		// Unlike Kill, this does not check the flag, so each call adds capacity.
		_isDead = false;
		settlement.growth.ChangePopulation(capacity);
	}

	public void OnBuilt(Building building) {
		_tier = settlement.tier;
		// For example, houseCapacityPerTile 4 on a footprint of 2 tiles gives capacity 8.
		capacity = _tier.houseCapacityPerTile * this.building.topology.area;
	}

	public void OnCreated(Building building) {
		building.onDemolish += BuildingDemolished;
	}

	void BuildingDemolished(Building building, IActor actor, IActor owner) {
		// A dead house has already had its population removed by Kill.
		if (_isDead) {
			return;
		}
		settlement.growth.ChangePopulation(-tier.houseCapacityPerTile * building.topology.area);
	}

	void OnDestroy() {
		building.onDemolish -= BuildingDemolished;
	}
}
}
