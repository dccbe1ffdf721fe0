/*
 * Base for building visuals that choose a prefab and a facing when built, and restore them from
 * the saved rotation and corner flag when a saved world loads. On a fresh build, the rotation mode
 * and the road layout set _rotation and _corner. The subclass picks a prefab, and the instance is
 * created, rotated, centred on the footprint, and handed to the listeners collected in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {
[SavegameEntityComponent]
public abstract class UrbanBuildingVisualization : BuildingBehaviour, IBuildingBuiltCallbackReceiver, IWorldReadyListener, IVisuals {
	private List<IVisualizationChangedListener> _visualsChangedListeners = new List<IVisualizationChangedListener>();

	public RotationType visualizationRotation;

	[SavegameSerialized]
	protected int _rotation;
	[SavegameSerialized]
	protected bool _corner;

	protected abstract GameObject GetVisualizationPrefab();
	protected abstract GameObject GetSavegameVisualizationPrefab();
	protected abstract GameObject GetVisualizationRuntimeInstance(GameObject visualizationPrefab);

	public GameObject visualizationInstance { get; private set; }

	private void InitializeVisualization() {
		var tile = Tile.GetIndex(transform.position);
		GetRotation(tile, out _rotation, out _corner);
		var visualizationPrefab = GetVisualizationPrefab();
		InitializeVisualationRuntimeInstance(visualizationPrefab);
	}

	private void RestoreVisualization() {
		var prefab = GetSavegameVisualizationPrefab();
		InitializeVisualationRuntimeInstance(prefab);
	}

	private void InitializeVisualationRuntimeInstance(GameObject visualizationPrefab) {
		var width = building.topology.width;
		var height = building.topology.height;
		// For example, a 3 by 2 footprint gives a pivot of (1, 0, 0.5), the centre of its tiles.
		var pivotPoint = new Vector3((width - 1) * 0.5f, 0f, (height - 1) * 0.5f);
		visualizationInstance = GetVisualizationRuntimeInstance(visualizationPrefab);
		visualizationInstance.transform.rotation = Tile.GetRotation((Direction) (byte) _rotation);
		visualizationInstance.transform.localPosition = pivotPoint;
		foreach (var changedListener in _visualsChangedListeners) {
			changedListener.OnVisualizationChanged(visualizationInstance);
		}
	}

	private void GetRotation(int tile, out int rotation, out bool corner) {
		if (visualizationRotation == RotationType.DO_NOT_ROTATE) {
			rotation = Tile.GetDirection(building.transform.rotation);
			corner = false;
		} else if (visualizationRotation == RotationType.ANY_ROTATION) {
			rotation = UnityEngine.Random.Range(0, 4);
			corner = false;
		} else if (Mathf.Max(building.topology.width, building.topology.height) == 1) {
			GetSmallVisualizationRotation(tile, out rotation, out corner);
		} else {
			GetLargeVisualizationRotation(tile, out rotation, out corner);
		}
	}

	private void GetSmallVisualizationRotation(int tile, out int rotation, out bool corner) {
		var roadNetwork = ConnectivityNetworks.Road;
		var idx0 = tile + Tile.dir4[0];
		var idx1 = tile + Tile.dir4[1];
		var idx2 = tile + Tile.dir4[2];
		var idx3 = tile + Tile.dir4[3];
		// A corner is two consecutive dir4 neighbours on road. The first matching pair, in order
		// 01, 12, 23, 30, sets the rotation.
		var corner01 = roadNetwork.At(idx0) && roadNetwork.At(idx1);
		var corner12 = roadNetwork.At(idx1) && roadNetwork.At(idx2);
		var corner23 = roadNetwork.At(idx2) && roadNetwork.At(idx3);
		var corner30 = roadNetwork.At(idx3) && roadNetwork.At(idx0);
		if (corner01) {
			rotation = 0;
		} else if (corner12) {
			rotation = 1;
		} else if (corner23) {
			rotation = 2;
		} else if (corner30) {
			rotation = 3;
		} else {
			// With no corner, the house faces its first road neighbour, and it throws if no
			// neighbour is road.
			rotation = byte.MaxValue;
			for (var i = 0; i < 4; i++) {
				var idx = tile + Tile.dir4[i];
				if (roadNetwork.At(idx)) {
					rotation = (byte) Tile.directions[i];
					break;
				}
			}
			if (rotation == byte.MaxValue) {
				throw new InvalidOperationException();
			}
		}
		corner = corner01 || corner12 || corner23 || corner30;
	}

	private void GetLargeVisualizationRotation(int tile, out int rotation, out bool corner) {
		corner = false;
		var roadNetwork = ConnectivityNetworks.Road;
		var buildingRotation = (Direction) Tile.GetDirection(transform.rotation);
		// For East and West rotations the footprint's width and height swap.
		var width = buildingRotation == Direction.South || buildingRotation == Direction.North
			? building.topology.width
			: building.topology.height;
		var height = buildingRotation == Direction.South || buildingRotation == Direction.North
			? building.topology.height
			: building.topology.width;
		var topologyWidth = building.topology.width;

		var corners = ListPool<int>.Get();
		building.topology.GetPathAroundBuilding(tile, buildingRotation, corners,
												PathHelper.MakePathOptions.DO_NOT_INCLUDE_CORNERS);
		var i = 0;
		// Starts on a random side. i is that side's offset into the ring path, taking the sides in
		// order width, height, width, height.
		var rot = UnityEngine.Random.Range(0, 4);
		if (rot >= 1) {
			i += width;
		}
		if (rot >= 2) {
			i += height;
		}
		if (rot >= 3) {
			i += width;
		}
		for (var n = 0; n < 4; n++) {
			var length = rot == 0 || rot == 2 ? width : height;
			// Only sides whose length equals the footprint width are considered.
			if (topologyWidth == length) {
				var l = length;
				for (var j = 0; j < length; j++) {
					var idx = corners[i + j];
					if (!roadNetwork.At(idx)) {
						break;
					}
					// A side is accepted only when every tile on it is road.
					if (--l == 0) {
						rotation = rot;
						ListPool<int>.Return(corners);
						return;
					}
				}
			}

			// Moves to the next side, wrapping around the ring. If none of the 4 sides qualifies,
			// this throws.
			i = (i + length) % corners.Count;
			rot = (rot + 1) % 4;
		}
		ListPool<int>.Return(corners);
		throw new InvalidOperationException();
	}

	public void Awake() {
		GetComponents(_visualsChangedListeners);
	}

	public virtual void OnBuilt(Building building) {
		InitializeVisualization();
	}

	public virtual void OnWorldBecameReady(bool isLoadedFromSavegame) {
		// Fresh builds are set up through OnBuilt, so this handles only loaded worlds.
		if (!isLoadedFromSavegame) {
			return;
		}
		RestoreVisualization();
	}

	public enum RotationType {
		FACE_ROAD,
		ANY_ROTATION,
		DO_NOT_ROTATE
	}
}
}
