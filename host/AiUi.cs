using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor.Host
{
	/// <summary>The game scene's AI debug panel.</summary>
	public static class AiUi
	{
		public static AiDebugPanel Build()
		{
			return new GameObject("AiDebugPanel").AddComponent<AiDebugPanel>();
		}

		/// <summary>
		/// Places the local player's headquarters as the player does at the start, so that the
		/// rivals get their start regions: the construction bar's headquarters entry, then a click
		/// on the first tile, from the map's middle, with free land around it; where the placement is
		/// refused (a campaign's rule for the region), on the first such tile of the next region.
		/// </summary>
		public static bool PlaceLocalHeadquarters()
		{
			ConstructionBarViewModel bar = Object.FindObjectOfType<ConstructionBarViewModel>();
			bar.menu.groups.SelectMany(g => g.entries).OfType<BuildingConstructionBarMenuEntryViewModel>()
				.First(e => e.building.GetComponent<Headquarters>() != null).Invoke();
			WorldBlock block = ManagerBehaviour<World>.instance.block;
			int middle = World.Size / 2;
			IEnumerable<int> tiles = Enumerable.Range(4, World.Size - 8).SelectMany(y => Enumerable.Range(4, World.Size - 8).Select(x => Tile.GetIndex(x, y)))
				.OrderBy(tile => Tile.DistanceSq(tile, Tile.GetIndex(middle, middle)));
			IEnumerable<int> places = tiles.Where(tile =>
			{
				Tile.GetCoordinates(tile, out int x, out int y);
				Region region = RegionManager.instance.GetRegionByTile(tile);
				return Enumerable.Range(-2, 5).All(dy => Enumerable.Range(-2, 5).All(dx =>
					!block.IsBlocked(Tile.GetIndex(x + dx, y + dy), BlockReason.CantBuild) && RegionManager.instance.GetRegionByTile(Tile.GetIndex(x + dx, y + dy)) == region));
			}).GroupBy(tile => RegionManager.instance.GetRegionByTile(tile)).Select(region => region.First());
			foreach (int free in places.TakeWhile(tile => !Player.localPlayer.hqBuilt))
			{
				Input.SetMousePosition(Camera.main.WorldToScreenPoint(Tile.GetPosition(free)));
				EngineLoop.RunFrame();
				Input.SetMouseButton(0, true);
				EngineLoop.RunFrame();
				Input.SetMouseButton(0, false);
				for (int frame = 0; frame < 120 && !Player.localPlayer.hqBuilt; frame++)
				{
					EngineLoop.RunFrame();
				}
			}

			return Player.localPlayer.hqBuilt;
		}
	}

	/// <summary>
	/// While the rivals are debugged (AiPlayerRunner.debugAI), shows a rival (the first one unless
	/// another is chosen): a row for each of its regions with the production of its zones, and one
	/// for each delivery route of its buildings.
	/// </summary>
	public class AiDebugPanel : MonoBehaviour
	{
		public AiPlayer player;
		public Color noProductionColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public Color positiveProductionColor = Color.green;
		public Color negativeProductionColor = Color.red;

		public readonly List<AiDebugPanelRegionViewModel> regions = new List<AiDebugPanelRegionViewModel>();
		public readonly List<AiDebugPanelDestinationViewModel> destinations = new List<AiDebugPanelDestinationViewModel>();

		private void Update()
		{
			if (!AiPlayerRunner.debugAI || AiPlayerManager.instance.aiPlayers.count == 0)
			{
				return;
			}

			if (!player)
			{
				player = AiPlayerManager.instance.aiPlayers[0];
			}

			var owned = new List<Region>(player.ownedRegions);
			ViewModelUtils.SyncViewModels(owned, regions,
				region => new AiDebugPanelRegionViewModel(noProductionColor, positiveProductionColor, negativeProductionColor),
				(region, viewModel) =>
				{
					viewModel.player = player;
					viewModel.region = region;
					viewModel.Update();
				});

			var slots = new List<ManualDestinationSlot>();
			foreach (Building building in player.buildings)
			{
				if (building.manualDestinations != null)
				{
					slots.AddRange(building.manualDestinations.slots.FindAll(slot => slot.hasValidDestinationAndProduct));
				}
			}

			ViewModelUtils.SyncViewModels(slots, destinations, slot => new AiDebugPanelDestinationViewModel(), (slot, viewModel) => viewModel.slot = slot);
		}
	}
}
