using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class SettlementTests
	{
		[Fact]
		public void TheHeadquartersEntryOfTheConstructionBarPlacesTheLocalPlayersHeadquarters()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			HQConstructionBarUIViewModel bar = Object.FindObjectOfType<HQConstructionBarUIViewModel>();
			Assert.False(bar.menuEntryActive);

			BuildingTests.ClickButton(bar, "BuildHeadquarters");
			Assert.True(bar.menuEntryActive);
			int tile = BuildingTests.FreeTile(2);
			BuildingTests.ClickAt(tile);

			Building hq = Player.localPlayer.hq;
			Assert.NotNull(hq);
			Assert.Equal(tile, hq.tile);
			Assert.Same(Player.localPlayer, hq.buildingOwner);
			Assert.False(bar.menuEntryActive);
		}

		[Fact]
		public void RelocatingTheHeadquartersPlacesItElsewhereAndCancellingBuildsItAgainWhereItStood()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			Building old = BuildingTests.PlaceHeadquarters();
			int oldTile = old.tile;
			HQConstructionBarUIViewModel bar = Object.FindObjectOfType<HQConstructionBarUIViewModel>();

			BuildingTests.ClickButton(bar, "RelocateHeadquarters");
			Assert.False(old);
			Assert.Null(Player.localPlayer.hq);
			Assert.True(bar.menuEntryActive);
			EditMode.StopEditModes();
			EngineLoop.RunFrame();
			Assert.Equal(oldTile, Player.localPlayer.hq.tile);

			BuildingTests.ClickButton(bar, "RelocateHeadquarters");
			int tile = BuildingTests.FreeTile(2, tileTest: t => Tile.DistanceSq(t, oldTile) > 100);
			BuildingTests.ClickAt(tile);
			EngineLoop.RunFrame();
			Assert.Equal(tile, Player.localPlayer.hq.tile);
			Assert.Same(Player.localPlayer, Player.localPlayer.hq.buildingOwner);
			Assert.Null(ManagerBehaviour<BuildingManager>.instance.GetBuilding(oldTile));
		}
	}
}
