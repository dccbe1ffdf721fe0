/*
 * Plans rectangular residential blocks ringed by road around newly built buildings, and keeps the
 * set of tiles inside those blocks for callers to query and copy. After a building goes up,
 * TryPlaceBlockAroundBuilding either consumes that building's tiles from the set, or searches for
 * block bounds, lays a road ring on them, marks the ring important to the settlement and records
 * the interior tiles. Every read and write of the block-tile list locks on the list itself. _path
 * is a reused scratch buffer for the ring.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {
public class ResidentialBlockPlanner : SettlementBehaviour {
	private List<int> _residentialBlockTiles = new List<int>();
	private readonly List<int> _path = new List<int>();

	private SettlementUrbanAreaConfig urbanAreaConfig => config.urbanArea;

	public bool IsResidentialBlockTile(int tile) {
		lock (_residentialBlockTiles) {
			return _residentialBlockTiles.Contains(tile);
		}
	}

	public bool CanPlaceBlockAroundBuilding(Building prefab, int tile, Direction rotation) {
		// A tile already inside a block is accepted without searching for new block bounds.
		return IsResidentialBlockTile(tile) || FindBlockExtents(prefab, tile, rotation, out _, out _, out _, out _);
	}

	public void TryPlaceBlockAroundBuilding(Building building) {
		var buildingTiles = ListPool<int>.Get();
		building.topology.GetAffectedTiles(buildingTiles);
		lock (_residentialBlockTiles) {
			// If any removed tile belonged to the set, the building stands inside an existing
			// block, so no new block is planned around it.
			var count = _residentialBlockTiles.Count;
			for (var i = _residentialBlockTiles.Count - 1; i >= 0; i--) {
				var residentialTile = _residentialBlockTiles[i];
				if (buildingTiles.Contains(residentialTile)) {
					_residentialBlockTiles.RemoveAt(i);
				}
			}
			if (count != _residentialBlockTiles.Count) {
				// These tiles were used for houses. Do not use them again.
				ListPool<int>.Return(buildingTiles);
				return;
			}
		}
		ListPool<int>.Return(buildingTiles);

		if (!FindBlockExtents(building, out var minX, out var maxX, out var minY, out var maxY)) {
			return;
		}

		PlacePathAroundBlock(minX, maxX, minY, maxY);
		settlement.MakeTilesImportant(_path);
		AddBlock(minX, maxX, minY, maxY);
	}

	/// <summary>
	/// Returns true with the road-ring coordinates of the first fitting block. On false the outs
	/// are not meaningful.
	/// </summary>
	private bool FindBlockExtents(Building prefab, int tile, Direction rotation, out int minX, out int maxX, out int minY, out int maxY) {
		minX = maxX = minY = maxY = 0;
		var buildingCorners = ListPool<int>.Get();
		prefab.topology.GetPathAroundBuilding(tile, rotation, buildingCorners, PathHelper.MakePathOptions.DO_NOT_INCLUDE_CORNERS);
		var buildingMinTileX = int.MaxValue;
		var buildingMaxTileX = int.MinValue;
		var buildingMinTileY = int.MaxValue;
		var buildingMaxTileY = int.MinValue;
		foreach (var corner in buildingCorners) {
			Tile.GetCoordinates(corner, out var buildingTileX, out var buildingTileY);
			buildingMinTileX = Mathf.Min(buildingMinTileX, buildingTileX);
			buildingMaxTileX = Mathf.Max(buildingMaxTileX, buildingTileX);
			buildingMinTileY = Mathf.Min(buildingMinTileY, buildingTileY);
			buildingMaxTileY = Mathf.Max(buildingMaxTileY, buildingTileY);
		}
		ListPool<int>.Return(buildingCorners);

		// The ring around the building excludes its corners and spans one tile beyond the
		// footprint on each side, so max minus min minus 1 gives the footprint size.
		var buildingWidth = buildingMaxTileX - buildingMinTileX - 1;
		var buildingHeight = buildingMaxTileY - buildingMinTileY - 1;

		Tile.GetCoordinates(tile, out var tileX, out var tileY);
		// Block width comes from the tile's X position. For example, with maxBlockWidth 6, tileX
		// 23 gives 23 % 7 = 2, which with minBlockWidth 3 and a one-tile building clamps up to 3.
		var width = tileX % (urbanAreaConfig.maxBlockWidth + 1);
		width = Mathf.Clamp(width, Mathf.Max(buildingWidth, urbanAreaConfig.minBlockWidth), urbanAreaConfig.maxBlockWidth);

		var height = tileY % (urbanAreaConfig.maxBlockHeight + 1);
		var minHeight = Mathf.Max(buildingHeight, urbanAreaConfig.minBlockHeight);
		// Height grows until the block reaches minBlockArea. For example, with width 3, minHeight
		// 2 and minBlockArea 8, minHeight becomes 3 because 3×3 = 9.
		while (width * minHeight < urbanAreaConfig.minBlockArea) {
			minHeight++;
		}
		var maxHeight = Mathf.Max(minHeight, urbanAreaConfig.maxBlockHeight);
		height = Mathf.Clamp(height, minHeight, maxHeight);

		var roadNetwork = ConnectivityNetworks.Road;
		var roadNetworkLayer = roadNetwork.realityLayer;
		// Slides the block over every offset that keeps the building inside it, and takes the
		// first offset whose ring is valid and whose interior has no road.
		for (var dX = 0; dX <= width - buildingWidth; dX++) {
			for (var dY = 0; dY <= height - buildingHeight; dY++) {
				minX = buildingMinTileX - dX;
				minY = buildingMinTileY - dY;
				// The min and max values are ring coordinates, so the +1 leaves exactly width by
				// height interior tiles.
				maxX = minX + width + 1;
				maxY = minY + height + 1;
				var blockCorners = ListPool<int>.Get();
				PathHelper.MakePath(minX, minY, maxX, maxY, blockCorners, PathHelper.MakePathOptions.INCLUDE_CORNERS);

				if (!roadNetworkLayer.ValidatePathPlacement(blockCorners, out _)) {
					ListPool<int>.Return(blockCorners);
					continue;
				}
				ListPool<int>.Return(blockCorners);

				// Road network ValidatePathPlacement ensures that all of the edge tiles are valid
				// and within the bounds of the map. However, we need to ensure that the inside of
				// the block is also valid.
				if (BlockContainsRoads(roadNetwork, minX, maxX, minY, maxY)) {
					continue;
				}
				return true;
			}
		}
		return false;
	}

	private bool FindBlockExtents(Building building, out int minX, out int maxX, out int minY, out int maxY) {
		var tile = building.tile;
		var rotation = building.rotation;
		return FindBlockExtents(building.prefab, tile, rotation, out minX, out maxX, out minY, out maxY);
	}

	private bool BlockContainsRoads(ConnectivityNetwork network, int minX, int maxX, int minY, int maxY) {
		// Only interior tiles are checked, because the ring tiles themselves become road.
		for (var tileX = minX + 1; tileX < maxX; tileX++) {
			for (var tileY = minY + 1; tileY < maxY; tileY++) {
				if (network.At(Tile.GetIndex(tileX, tileY))) {
					return true;
				}
			}
		}
		return false;
	}

	public List<int> TryGetBlockPath(Building prefab, int tile, Direction rotation, List<int> preAlloc = null) {
		ListPool<int>.GetIfNull(ref preAlloc);
		if (!FindBlockExtents(prefab, tile, rotation, out var minX, out var maxX, out var minY, out var maxY)) {
			// On failure preAlloc is returned without changes, so callers see no added path tiles.
			return preAlloc;
		}
		PathHelper.MakePath(minX, minY, maxX, maxY, preAlloc, PathHelper.MakePathOptions.INCLUDE_CORNERS);
		return preAlloc;
	}

	private void PlacePathAroundBlock(int minX, int maxX, int minY, int maxY) {
		_path.Clear();
		PathHelper.MakePath(minX, minY, maxX, maxY, _path, PathHelper.MakePathOptions.INCLUDE_CORNERS);
		ConnectivityNetworks.Road.realityLayer.PlacePath(_path, settlement, null, ConnectivityNetworkLayer.PlaceOptions.FORCE_REPLACE_OWNER);
	}

	private void AddBlock(int minX, int maxX, int minY, int maxY) {
		lock (_residentialBlockTiles) {
			for (var tileX = minX + 1; tileX < maxX; tileX++) {
				for (var tileY = minY + 1; tileY < maxY; tileY++) {
					var index = Tile.GetIndex(tileX, tileY);
					// Interior tiles blocked for building are skipped, so the set holds only
					// buildable tiles.
					if (!ManagerBehaviour<World>.instance.block.IsBlocked(index, BlockReason.CantBuild)) {
						_residentialBlockTiles.Add(index);
					}
				}
			}
		}
	}

	public List<int> GetResidentialBlockTiles(List<int> preAlloc = null) {
		ListPool<int>.GetIfNull(ref preAlloc);
		lock (_residentialBlockTiles) {
			foreach (var tile in _residentialBlockTiles) {
				preAlloc.Add(tile);
			}
		}
		return preAlloc;
	}

	/// <summary>
	/// Adds the tile without any checks, so it can add a tile that is already in the set.
	/// </summary>
	public void ForceAddResidentialBlockTile(int tile) {
		lock (_residentialBlockTiles) {
			_residentialBlockTiles.Add(tile);
		}
	}
}
}
