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
	}
}
