/*
 * Starts games straight from the fixture with a seed and size, and checks world generation, its
 * determinism, its refusals and the two ways heights can be given from outside. Heights runs a
 * scene until its world is ready and copies the generated heights for comparison.
 */
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class NewGameTests
	{
		private static byte[] Heights(GameScene scene)
		{
			// The generation message becomes the failure text when the world does not get ready.
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			// Cloned because the next game fills the same array, which would make earlier and
			// later results equal.
			return (byte[]) World.Height.heights.Clone();
		}

		[Fact]
		public void NewGameFromASeedGeneratesTheWorldCreatesThePlayersAndRunsDays()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64);

			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			Assert.True(RegionManager.instance.regionCount > 0);
			Assert.NotEmpty(Object.FindObjectsOfType<SettlementBase>());
			Assert.NotEmpty(Object.FindObjectsOfType<ResourceNode>());
			Assert.True(Player.localPlayerExists);
			Assert.True(State.instance);
			Assert.NotEmpty(ManagerBehaviour<AiPlayerManager>.instance.aiPlayers);
			Assert.Contains(Player.localPlayer, ManagerBehaviour<ActorManager>.instance.actors);

			GameDate start = ManagerBehaviour<TimeManager>.instance.today;
			scene.RunDays(3);
			// Three days run move the date exactly three days on.
			Assert.Equal(start.AddDays(3), ManagerBehaviour<TimeManager>.instance.today);
		}

		[Fact]
		public void TheSameSeedGivesTheSameWorldAndAnotherSeedAnotherOne()
		{
			byte[] first = Heights(GameSceneFixture.NewGame(7, 64));
			byte[] again = Heights(GameSceneFixture.NewGame(7, 64));
			// Seed 7 twice must give identical heights, seed 8 different ones.
			byte[] other = Heights(GameSceneFixture.NewGame(8, 64));

			Assert.Equal(first, again);
			Assert.NotEqual(first, other);
		}

		[Fact]
		public void ASizeTheWorldRefusesIsReported()
		{
			// Size 50 is expected to be refused, and a non-empty reason left in generationResult.
			GameScene scene = GameSceneFixture.NewGame(7, 50);

			Assert.False(scene.RunUntilWorldReady());
			Assert.False(string.IsNullOrEmpty(ManagerBehaviour<World>.instance.generationResult.message));
		}

		[Fact]
		public void AHeightmapSetsTheMapsHeights()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, "WorldGeneration/Heightmap");

			byte[] heights = Heights(scene);
			// The image rises from left to right, and so does the land.
			Assert.True(heights[Tile.GetIndex(60, 32)] > heights[Tile.GetIndex(3, 32)]);
		}

		[Fact]
		public void AnImportedWorldTakesItsHeightsFromTheWorldData()
		{
			WorldData data = Resources.Load<WorldData>("WorldGeneration/ImportedWorldData");
			byte[] heights = Heights(GameSceneFixture.NewGame(7, 64, "WorldGeneration/Imported"));

			// The generated heights must equal the imported world data's height array byte for
			// byte.
			Assert.Equal(data.height, heights);
		}
	}
}
