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

		/// <summary>Where the roads to the region's centre end: the entrance of its town hall.</summary>
		private static int Entrance(Region region)
		{
			return region.regionalBuilding.topology.GetAnyConnectionTile(ConnectivityNetworks.Road.networkName, false);
		}

		internal static ConnectivityNetworkLayer Roads => ConnectivityNetworks.Road.realityLayer;

		/// <summary>A new game whose player has built the headquarters.</summary>
		internal static Building GameWithHeadquarters(int seed = 7)
		{
			GameScene scene = GameSceneFixture.NewGame(seed, 64, aiCount: 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return BuildingTests.PlaceHeadquarters();
		}

		/// <summary>The entry of the given name of the networks menu, opened as its button opens it.</summary>
		internal static T NetworkEntry<T>(string name) where T : ConnectivityNetworkConstructionBarMenuEntryViewModel
		{
			if (!BuildingTests.Bar.menu.groups.SelectMany(g => g.entries).OfType<T>().Any())
			{
				BuildingTests.RunCommand("Networks");
			}

			return BuildingTests.Bar.menu.groups.SelectMany(g => g.entries).OfType<T>().First(e => e.name == name);
		}

		/// <summary>Presses the left button over one tile, drags to a point of the ground and releases it there.</summary>
		private static void Drag(int from, Vector3 to, System.Action whileHeld = null)
		{
			BuildingTests.PointAt(from);
			Input.SetMouseButton(0, true);
			EngineLoop.RunFrame();
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(to));
			for (int frame = 0; frame < 60; frame++)
			{
				EngineLoop.RunFrame();
			}

			whileHeld?.Invoke();
			Input.SetMouseButton(0, false);
			for (int frame = 0; frame < 60; frame++)
			{
				EngineLoop.RunFrame();
			}
		}

		internal static void Drag(int from, int to, System.Action whileHeld = null) => Drag(from, Tile.GetPosition(to), whileHeld);

		/// <summary>The entry of the given name of the bridges and tunnels menu, opened by its hotkey unless it is open.</summary>
		private static ConnectivityNetworkConstructionBarMenuEntryViewModel BridgesAndTunnelsEntry(string name)
		{
			if (!BuildingTests.Bar.menu.groups.SelectMany(g => g.entries).OfType<OverpassesConstructionBarMenuEntryViewModel>().Any())
			{
				BuildingTests.PressKey(KeyCode.B);
			}

			return BuildingTests.Bar.menu.groups.SelectMany(g => g.entries).OfType<ConnectivityNetworkConstructionBarMenuEntryViewModel>().First(e => e.name == name);
		}

		/// <summary>The first tile from which the test finds a row of tiles that it accepts, going east.</summary>
		internal static int FindInRow(System.Func<int, bool> test)
		{
			return Enumerable.Range(0, World.SizeIndex).First(tile => Tile.GetCoordinates(tile).x < World.Size - 16 && test(tile));
		}

		private static bool Free(int tile) => !World.Block.IsBlocked(tile, BlockReason.CantBuild);

		internal static bool CanHoldRoad(int tile) => !World.Block.IsBlocked(tile, BlockReason.CantBuildNetwork);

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
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			Assert.True(BuildModeConnectivityNetwork.instance.enabled);
			int start = BuildingTests.FreeTile(3, r => r == hq.region) - 3;
			List<int> row = Row(start, 7);

			Drag(row[0], row[6], () =>
			{
				Assert.All(row, tile => Assert.True(ConnectivityNetworks.Road.previewLayer.At(tile)));
				Assert.False(Roads.At(row[3]));
				Assert.StartsWith("PLACING 7 TILES OF DIRT ROAD FOR ", BuildingTests.Tooltip);
			});

			Assert.False(ConnectivityNetworks.Road.previewLayer.At(row[3]));
			Assert.All(row, tile => Assert.Same(Player.localPlayer, Roads.GetOwner(tile)));
			Assert.True(Roads.IsConnected(row[2], row[3]));
			Assert.Equal(before - 7 * 40, BuildingTests.Balance(Player.localPlayer));
			ConnectivityTileData data = new ConnectivityTileDataHelper().GetDataForTileIgnoringModules(row[3], false).Single();
			Assert.Equal("Road", data.networkName);
			Assert.Equal(Roads.GetConnectivity(row[3]), data.connectivity);
			Assert.Equal(40, data.CalculateCost());

			// A warehouse must stand with its entrance on the road.
			BuildingTests.RunCommand("Logistics");
			BuildingTests.Entry("Warehouse").Invoke();
			BuildingTests.ClickAt(row[3] + 3 * World.Size);
			Assert.Contains("THE ENTRANCE MUST BE ON A ROAD", BuildingTests.Tooltip);
			BuildingTests.ClickAt(row[3] + 2 * World.Size);
			Assert.NotNull(ManagerBehaviour<BuildingManager>.instance.GetBuilding(row[3] + 2 * World.Size));

			// A road dragged in line across the warehouse goes round it on the ground.
			int across = row[3] + 2 * World.Size;
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			Drag(across - 4, across + 5);
			List<int> laid = FindVehiclePath(across - 4, across + 5).tiles;
			Assert.All(laid.Skip(1), (tile, i) => Assert.True(Tile.IsAdjacent(laid[i], tile)));

			// Seed 90: the way to Thornbury's market would take a new bridge entered from the side whose ramp can't be moved ahead,
			// and a road by an overpass would step across its ramp; both go another way.
			GameWithHeadquarters(90);
			BridgesAndTunnelsEntry("Bridge").Invoke();
			Drag(Tile.GetIndex(8, 23), Tile.GetIndex(8, 27));
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			foreach (int[] ends in new[] { new[] { Tile.GetIndex(29, 28), Tile.GetIndex(50, 17) }, new[] { Tile.GetIndex(7, 23), Tile.GetIndex(13, 23) } })
			{
				Drag(ends[0], ends[1]);
				Assert.True(FindVehiclePath(ends[0], ends[1]).wasFound && FindVehiclePath(ends[1], ends[0]).wasFound);
			}
		}

		[Fact]
		public void ARoadThatCannotBeBuiltIsRefusedAndCostsNothing()
		{
			Building hq = GameWithHeadquarters();
			double before = BuildingTests.Balance(Player.localPlayer);
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			int start = BuildingTests.FreeTile(3, r => r == hq.region);

			Drag(start, hq.tile);
			Drag(start, new Vector3(-20, 0, 10));

			Assert.DoesNotContain(Roads.GetAllTiles(), tile => Roads.GetOwner(tile) == Player.localPlayer);
			Assert.Equal(before, BuildingTests.Balance(Player.localPlayer));
		}

		[Fact]
		public void TheOneWayEntryBuildsOneWayTilesAndAHigherTierUpgradesForTheDifference()
		{
			Building hq = GameWithHeadquarters();
			int start = BuildingTests.FreeTile(3, r => r == hq.region) - 3;
			List<int> row = Row(start, 7);
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			Drag(row[0], row[6]);
			double before = BuildingTests.Balance(Player.localPlayer);

			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Paved road").Invoke();
			Drag(row[0], row[6]);

			TierModule tiers = Roads.GetModule<TierModule>();
			Assert.All(row, tile => Assert.Equal(1, tiers.GetTier(tile)));
			Assert.Equal(before - 7 * (80 - 40), BuildingTests.Balance(Player.localPlayer));
			Assert.True(FindVehiclePath(row[6], row[0]).wasFound);

			// A factory's entrance facing the paved road takes the road's tier.
			BuildingTests.RunCommand("Factories");
			BuildingTests.Entry("Factory").Invoke();
			BuildingTests.ClickAt(row[3] + 2 * World.Size);
			Assert.NotNull(ManagerBehaviour<BuildingManager>.instance.GetBuilding(row[3] + 2 * World.Size));
			Assert.Equal(1, tiers.GetTier(row[3] + World.Size));

			NetworkEntry<OneWayConstructionBarMenuEntryViewModel>("One-way road").Invoke();
			Assert.True(BuildModeConnectivityNetwork.instance.oneWay);
			Drag(row[0], row[6]);

			OneWayTraversabilityModule oneWay = Roads.GetModule<OneWayTraversabilityModule>();
			Assert.All(row, tile => Assert.True(oneWay.IsOneWayTile(tile)));
			Assert.Equal(ConnectivityNetworkTierType.OneWay, new ConnectivityTileDataHelper().GetDataForTileIgnoringModules(row[3], false).Single().tierType);
			Assert.True(FindVehiclePath(row[0], row[6]).wasFound);
			Assert.False(FindVehiclePath(row[6], row[0]).wasFound);
		}

		[Fact]
		public void AnOverpassCrossesARoadInAStraightLine()
		{
			Building hq = GameWithHeadquarters();
			int center = BuildingTests.FreeTile(3, r => r == hq.region);
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			Drag(center - 3 * World.Size, center + 3 * World.Size);
			double before = BuildingTests.Balance(Player.localPlayer);

			BridgesAndTunnelsEntry("Bridge").Invoke();
			Assert.True(BuildModeOverPasses.instance.enabled);
			// The end is snapped to the start's row.
			Drag(center - 3, center + 3 + World.Size);

			Assert.True(Roads.GetModule<TunnelBridgeModule>().TryGetBridgeExit(center - 3, out int exit));
			Assert.Equal(center + 3, exit);
			Assert.True(Roads.IsConnected(center, center + World.Size));
			// Two ramps and six tiles of bridge.
			Assert.Equal(before - 2 * 40 - 6 * 100, BuildingTests.Balance(Player.localPlayer));
			Assert.Equal(new List<int> { center - 3, center + 3 }, FindVehiclePath(center - 3, center + 3).tiles);

			// A second overpass from its ramp is refused, and the first is still crossed both ways.
			Drag(center + 3, center + 9, () => Assert.Equal("INVALID PLACEMENT: CANNOT CONNECT HERE.", BuildingTests.Tooltip));
			Assert.Equal(new List<int> { center + 3, center - 3 }, FindVehiclePath(center + 3, center - 3).tiles);

			// A one-way bridge is crossed only in the direction it was dragged.
			BridgesAndTunnelsEntry("One-way bridge").Invoke();
			Drag(center - 3 + 2 * World.Size, center + 3 + 2 * World.Size);
			Assert.True(FindVehiclePath(center - 3 + 2 * World.Size, center + 3 + 2 * World.Size).wasFound);
			Assert.False(FindVehiclePath(center + 3 + 2 * World.Size, center - 3 + 2 * World.Size).wasFound);
		}

		[Fact]
		public void TheTunnelModeLinksTheRoadThroughAHillAndPathsGoThroughIt()
		{
			GameWithHeadquarters(90);
			WormholeType type = WormholeType.None;
			int entrance = FindInRow(tile => ManagerBehaviour<WormholeManager>.instance.TryGetWormhole(tile, (int)Direction.East, out type, out int end)
				&& type == WormholeType.TUNNEL && Free(tile - 1) && Free(end + 1));
			ManagerBehaviour<WormholeManager>.instance.TryGetWormhole(entrance, (int)Direction.East, out type, out int exit);

			BridgesAndTunnelsEntry("Tunnel").Invoke();
			Assert.True(BuildModeConnectivityWormholes.instance.enabled);
			BuildingTests.ClickAt(entrance);

			TunnelBridgeModule links = Roads.GetModule<TunnelBridgeModule>();
			Assert.True(links.TryGetBridgeOrTunnelExit(entrance, out int linked));
			Assert.Equal(exit, linked);
			Assert.False(links.TryGetBridgeExit(entrance, out _));
			Assert.Equal(new List<int> { entrance - 1, entrance, exit, exit + 1 }, FindVehiclePath(entrance - 1, exit + 1).tiles);

			// Along the map's top row its highlight reads the heights past the edge as the last row's, and it offers no tunnel whose road would run off the map.
			foreach (int tile in Enumerable.Range(World.SizeIndex - World.Size, World.Size))
			{
				BuildingTests.PointAt(tile);
			}
			Assert.DoesNotContain(SceneLoading.gameScene.log, line => line.Contains("Exception"));
		}

		[Fact]
		public void ARoadDraggedAcrossWaterBuildsABridgeThatASavegameKeeps()
		{
			GameWithHeadquarters();
			int shore = FindInRow(tile => CanHoldRoad(tile) && World.Water.IsWater(tile + 1) && World.Water.IsWater(tile + 2));
			int landing = shore + 1;
			while (World.Water.IsWater(landing))
			{
				landing++;
			}

			Assert.True(CanHoldRoad(landing) && CanHoldRoad(landing + 1));
			double before = BuildingTests.Balance(Player.localPlayer);
			NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();

			Drag(shore, landing + 1);

			Assert.True(Roads.GetModule<TunnelBridgeModule>().TryGetBridgeExit(shore, out int exit));
			Assert.Equal(landing, exit);
			Assert.True(Roads.IsConnected(landing, landing + 1));
			// Three road tiles and a bridge as long as the water is wide, and one tile more.
			Assert.Equal(before - 3 * 40 - (landing - shore) * 100, BuildingTests.Balance(Player.localPlayer));

			string path = SavegameTests.Quicksave();
			GameScene loaded = GameSceneFixture.BuildScene();
			loaded.LoadGame(path);
			Assert.True(loaded.RunUntilWorldReady(), string.Join("\n", loaded.log));
			Assert.True(Roads.GetModule<TunnelBridgeModule>().TryGetBridgeExit(shore, out exit));
			Assert.Equal(landing, exit);
			Assert.Equal(new List<int> { shore, landing, landing + 1 }, FindVehiclePath(shore, landing + 1).tiles);
		}

		[Fact]
		public void TheLayerChargesNewLinksOnlyRefusesBlockedTilesAndRemovingATileUnlinksIt()
		{
			Building hq = GameWithHeadquarters();
			int center = BuildingTests.FreeTile(3, r => r == hq.region);
			List<int> row = Row(center - 2, 5);
			ConnectivityUtils.PlacePath(Roads, row, 1, false, Player.localPlayer);
			Roads.MakePathOneWay(row, Player.localPlayer);

			// A branch pays a whole tile for each new tile and one link for the road tile it joins.
			Assert.Equal(2 * 40 + 10, Roads.GetPathCost(new List<int> { center, center + World.Size, center + 2 * World.Size }));
			Assert.Equal(0, Roads.GetPathCost(row));
			Assert.False(Roads.ValidatePathPlacement(new List<int> { center + 2 * World.Size, center + World.Size, center, hq.tile }, out string error));
			Assert.Equal("Cannot connect here.", error);
			Assert.False(Roads.ValidateVehiclePath(new List<int> { row[0], row[0] + World.Size }));

			Roads.Remove(center);

			Assert.False(Roads.IsConnected(center - 1, center));
			Assert.Equal(1 << (int)Direction.West, Roads.GetConnectivity(center - 1));
			Assert.Equal(0, Roads.GetModule<TierModule>().GetTier(center));
			Assert.False(Roads.GetModule<OneWayTraversabilityModule>().IsOneWayTile(center));
			Assert.False(FindVehiclePath(row[0], row[3]).wasFound);
		}

		[Fact]
		public void TheSharedRoadPathfinderAvoidsTheBuildingsTilesFollowsPlannedRoadsAndReachesTheBorder()
		{
			Building hq = GameWithHeadquarters();
			int center = BuildingTests.FreeTile(3, r => r == hq.region);
			IAiSharedPathfinder pathfinder = Player.localPlayer.sharedPathfinder;
			var affected = new List<int> { center };

			Path around = pathfinder.FindPath(center - 2, center + 2, Player.localPlayer, affected, new List<Path>());
			Assert.True(around.wasFound);
			Assert.DoesNotContain(center, around.tiles);
			Assert.Equal(7, around.tiles.Count);

			// Of two ways round, the one along a planned road is taken.
			int side = around.tiles.Contains(center - 2 + World.Size) ? -World.Size : World.Size;
			var planned = new Path();
			planned.tiles.AddRange(Row(center - 2 + side, 5));
			Path along = pathfinder.FindPath(center - 2, center + 2, Player.localPlayer, affected, new List<Path> { planned });
			Assert.All(Row(center - 1 + side, 3), tile => Assert.Contains(tile, along.tiles));

			Path toBorder = ((AiSharedPathfinder)pathfinder).FindPathToBorder(center, Direction.South, Player.localPlayer);
			Assert.True(toBorder.wasFound);
			Assert.Equal(0, Tile.GetCoordinates(toBorder.tiles.Last()).y);
			Assert.True(pathfinder.ValidatePathPlacement(toBorder.tiles));
			Assert.False(pathfinder.ValidatePathPlacement(new List<int> { hq.tile }));
		}

		[Fact]
		public void WorldGenerationJoinsTheRegionsWithRoadsThatBridgeTheWater()
		{
			// Seed 115: a state road's tunnel would end where its next jump starts; the tile keeps one
			// link, so no road left Oakhurst.
			GameScene scene = ReadyGame(115);

			Assert.DoesNotContain(scene.log, line => line.Contains("find path") || line.Contains("place path"));
			ConnectivityNetworkLayer roads = ConnectivityNetworks.Road.realityLayer;
			TunnelBridgeModule bridges = roads.GetModule<TunnelBridgeModule>();
			Assert.Contains(roads.GetAllTiles(), tile => bridges.HasBridgeOrTunnelEntrance(tile));
			int first = Entrance(RegionManager.instance.regions.First());
			foreach (Region region in RegionManager.instance.regions)
			{
				Assert.True(FindVehiclePath(first, Entrance(region)).wasFound, region.regionName);
				Assert.True(FindVehiclePath(Entrance(region), first).wasFound, region.regionName);
			}
		}

		[Fact]
		public void RegionCentresThatCannotHoldARoadAreJoinedByRoadsEndingBesideThem()
		{
			// Seed 58: each region's centre holds its town hall; the roads to it and to the border end at
			// the hall's entrance, so every region's road and the border exit are one network.
			GameScene scene = ReadyGame(58);

			Assert.DoesNotContain(scene.log, line => line.Contains("find path") || line.Contains("place path"));
			int exit = State.instance.stateConnections[0];
			foreach (Region region in RegionManager.instance.regions)
			{
				Assert.True(World.Block.IsBlocked(region.center, BlockReason.Building));
				Assert.True(FindVehiclePath(exit, Entrance(region)).wasFound, region.regionName);
			}
		}
	}
}
