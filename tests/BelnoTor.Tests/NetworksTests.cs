using System.Collections.Generic;
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class NetworksTests
	{
		private static GameScene ReadyGame(int seed)
		{
			GameScene scene = GameSceneFixture.NewGame(seed, 64);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		private static Path FindVehiclePath(int from, int to)
		{
			Path path = ConnectivityNetworks.Road.vehiclePathfinder.FindPath(from, to);
			Assert.True(path.WaitForReady(10000));
			return path;
		}

		private static ConnectivityNetworkLayer Roads => ConnectivityNetworks.Road.realityLayer;

		/// <summary>A new game whose player has built the headquarters.</summary>
		private static Building GameWithHeadquarters()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return BuildingTests.PlaceHeadquarters();
		}

		/// <summary>The entry of the open menu of the given name.</summary>
		private static T NetworkEntry<T>(string command, string name) where T : ConnectivityNetworkConstructionBarMenuEntryViewModel
		{
			BuildingTests.RunCommand(command);
			return BuildingTests.Bar.menu.groups.SelectMany(g => g.entries).OfType<T>().First(e => e.name == name);
		}

		/// <summary>Presses the left button over one tile, drags to a point of the ground and releases it there.</summary>
		private static void Drag(int from, Vector3 to)
		{
			BuildingTests.PointAt(from);
			Input.SetMouseButton(0, true);
			EngineLoop.RunFrame();
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(to));
			for (int frame = 0; frame < 60; frame++)
			{
				EngineLoop.RunFrame();
			}

			Input.SetMouseButton(0, false);
			for (int frame = 0; frame < 60; frame++)
			{
				EngineLoop.RunFrame();
			}
		}

		private static void Drag(int from, int to) => Drag(from, Tile.GetPosition(to));

		/// <summary>The tiles of the row from one tile to another.</summary>
		private static List<int> Row(int from, int length)
		{
			return Enumerable.Range(0, length).Select(i => from + i).ToList();
		}

		[Fact]
		public void ARoadDraggedFromTileToTileIsFoundPricedAndBuiltForThePlayer()
		{
			Building hq = GameWithHeadquarters();
			double before = BuildingTests.Balance(Player.localPlayer);
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Networks", "Dirt road").Invoke();
			Assert.True(BuildModeConnectivityNetwork.instance.enabled);
			int start = BuildingTests.FreeTile(4, r => r == hq.region) - 4;
			List<int> row = Row(start, 9);

			Drag(row[0], row[8]);

			Assert.All(row, tile => Assert.Same(Player.localPlayer, Roads.GetOwner(tile)));
			Assert.True(Roads.IsConnected(row[3], row[4]));
			Assert.Equal(before - 9 * 40, BuildingTests.Balance(Player.localPlayer));
			ConnectivityTileData data = new ConnectivityTileDataHelper().GetDataForTileIgnoringModules(row[4], false).Single();
			Assert.Equal("Road", data.networkName);
			Assert.Equal(Roads.GetConnectivity(row[4]), data.connectivity);
			Assert.Equal(40, data.CalculateCost());

			// A warehouse must stand with its entrance on the road.
			BuildingTests.RunCommand("Logistics");
			BuildingTests.Entry("Warehouse").Invoke();
			BuildingTests.ClickAt(row[4] + 3 * World.Size);
			Assert.Contains("THE ENTRANCE MUST BE ON A ROAD", BuildingTests.Tooltip);
			BuildingTests.ClickAt(row[4] + 2 * World.Size);
			Assert.NotNull(ManagerBehaviour<BuildingManager>.instance.GetBuilding(row[4] + 2 * World.Size));
		}

		[Fact]
		public void ARoadThatCannotBeBuiltIsRefusedAndCostsNothing()
		{
			Building hq = GameWithHeadquarters();
			double before = BuildingTests.Balance(Player.localPlayer);
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Networks", "Dirt road").Invoke();
			int start = BuildingTests.FreeTile(4, r => r == hq.region);

			Drag(start, hq.tile);
			Drag(start, new Vector3(-20, 0, 10));

			Assert.DoesNotContain(Roads.GetAllTiles(), tile => Roads.GetOwner(tile) == Player.localPlayer);
			Assert.Equal(before, BuildingTests.Balance(Player.localPlayer));
		}

		[Fact]
		public void WorldGenerationJoinsTheRegionsWithRoadsThatBridgeTheWater()
		{
			GameScene scene = ReadyGame(8);

			Assert.DoesNotContain(scene.log, line => line.Contains("find path") || line.Contains("place path"));
			ConnectivityNetworkLayer roads = ConnectivityNetworks.Road.realityLayer;
			TunnelBridgeModule bridges = roads.GetModule<TunnelBridgeModule>();
			Assert.Contains(roads.GetAllTiles(), tile => bridges.HasBridgeOrTunnelEntrance(tile));
			int first = RegionManager.instance.regions.First().center;
			foreach (Region region in RegionManager.instance.regions)
			{
				Assert.True(FindVehiclePath(first, region.center).wasFound, region.regionName);
			}
		}
	}
}
