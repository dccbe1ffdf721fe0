/*
 * Checks two game rules on a fixture game: a map too small for any region fails generation with a
 * message, and payments lower the player's balance while the state's stays infinite.
 */
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class RulesTests
	{
		[Fact]
		public void AMapWithNoRoomForARegionFailsInItsOperationAndNeverBecomesReady()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 16);

			Assert.False(scene.RunUntilWorldReady());
			Assert.False(ManagerBehaviour<World>.instance.isWorldReady);
			// Size 16 leaves no room for a region, so isWorldReady stays false and the message
			// names it.
			Assert.Contains("region", ManagerBehaviour<World>.instance.generationResult.message);
		}

		[Fact]
		public void PaymentsComeOffThePlayersMoneyWhileTheStatesMoneyHasNoEnd()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64);
			Assert.True(scene.RunUntilWorldReady());
			MoneyManager money = ManagerBehaviour<MoneyManager>.instance;
			IMoneyAgent player = Player.localPlayer.money;
			IMoneyAgent state = State.instance.money;
			double before = money.GetBalance(player);

			// Worked: a balance of 1000 drops to 700, the state's stays positive infinity; paying
			// the remaining 700 is allowed, while paying the whole earlier 1000 would go negative.
			money.EasyMoneySend(player, state, 300, money.buildingConstructionCategory);

			Assert.Equal(before - 300, money.GetBalance(player));
			Assert.Equal(double.PositiveInfinity, money.GetBalance(state));
			Assert.True(player.CanPay(before - 300));
			Assert.False(player.CanPayWithoutGoingNegative(before));
		}
	}
}
