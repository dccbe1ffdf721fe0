/*
 * Lets the local player move their headquarters. RelocateHq records the current HQ's tile,
 * rotation and visuals, demolishes it and starts building placement for the HQ prefab; OnHqBuilt
 * then applies the saved visuals and sets the new building as hq. While _relocating is set, Update
 * rebuilds the old HQ at its recorded spot once placement mode is no longer enabled. A savegame
 * loaded mid-relocation does the same in OnWorldBecameReady, which is why the recorded fields are
 * serialized.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace BelnoTor
{
	[SavegameEntityComponent]
	public class HqRelocation : ActorComponent
	{
		[GameDataObjectProperty(typeof(Building))]
		[SerializeField]
		private Building _hqPrefab;

		[Obsolete("Use _visualsTypeConfig")]
		[SavegameSerialized, UsedImplicitly]
		private HeadquatersVisualsType _visualsType;

		[Obsolete("Use _visualsTypeConfig")]
		[SavegameSerialized, UsedImplicitly]
		private int _visualsTier;

		private bool _worldReady;

		[SavegameSerialized] private bool                     _relocating;
		[SavegameSerialized] private HeadquartersVisualsConfig _visualsTypeConfig;
		[SavegameSerialized] private int                      _hqX;
		[SavegameSerialized] private int                      _hqY;
		[SavegameSerialized] private int                      _hqRotation;

		public void RelocateHq()
		{
			_relocating = true;

			var       hq            = Player.localPlayer.hq.GetComponent<Headquarters>();
			Transform hqTransform   = hq.transform;
			_visualsTypeConfig = hq.visualsType;
			Tile.GetCoordinates(Tile.GetIndex(hqTransform.position), out _hqX, out _hqY);
			_hqRotation = Tile.GetDirection(hqTransform.rotation);

			// The saved visuals are forced onto the prefab before placement and again onto the
			// built instance in OnHqBuilt.
			ForceVisuals(_hqPrefab, _visualsTypeConfig);

			Player.localPlayer.hq.OnDemolish(Player.localPlayer);
			// Setting hq to null raises no onHqBuilt, because the Player.hq setter only fires for
			// a non-null building.
			Player.localPlayer.hq = null;

			BuildBuildingMode.instance.PrepareAndStart(_hqPrefab, Player.localPlayer, OnHqBuilt);
		}

		public void RestoreHq()
		{
			if (!_relocating)
				return;

			// Rebuilds at the recorded tile coordinates; _hqRotation holds the Direction as an
			// int.
			Building hq = Building.Create(_hqPrefab, _hqX, _hqY, (Direction) _hqRotation, Player.localPlayer);

			OnHqBuilt(hq);
		}

		private void OnHqBuilt(Building building)
		{
			ForceVisuals(building, _visualsTypeConfig);
			Player.localPlayer.hq = building;
			_relocating = false;
		}

		private void ForceVisuals(Building building, HeadquartersVisualsConfig type)
		{
			var hq = building.GetComponent<Headquarters>();
			hq.SetVisuals(type, true);
		}

		private void Update()
		{
			// Until OnWorldBecameReady has run, the restore check never runs.
			if (!_worldReady)
				return;

			if (!_relocating)
				return;

			if (BuildBuildingMode.instance.enabled)
				return;

			// player decided not to build a new HQ, restore the old one
			RestoreHq();
		}

		private void OnDestroy()
		{
		}

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);

			_worldReady = true;

			if (!isLoadedFromSavegame)
				return;

			if (!_relocating)
				return;

			RestoreHq();
		}
	}
}
