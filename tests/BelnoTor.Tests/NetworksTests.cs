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
