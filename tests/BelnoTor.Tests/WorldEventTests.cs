using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>World events' jobs from the host's scene, then the filters' and objectives' rules.</summary>
	[Collection("Engine")]
	public class WorldEventTests
	{
		private static WorldEventManager manager => ManagerBehaviour<WorldEventManager>.instance;

		private static IWorldEventAgent agent => Player.localPlayer.worldEvents;

		private static T Data<T>(string path) where T : Object
		{
			return Resources.Load<T>("WorldEvents/" + path);
		}

		private static GameScene ReadyGame()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, null, 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		private static string[] Notices()
		{
			return ManagerBehaviour<NotificationManager>.instance.notifications.Select(n => n.message).ToArray();
		}

		private static double WorldEventIncome()
		{
			return ((MoneyAgent)Player.localPlayer.money).GetIncome(new GameDate(1, 1, 1), ManagerBehaviour<TimeManager>.instance.today, manager.moneyBillCategory);
		}

		[Fact]
		public void AStaticEventTriggeredByNameChangesWhatItsFiltersSelectForItsDurationThenUndoesIt()
		{
			GameScene scene = ReadyGame();
			ActorModifiers modifiers = Player.localPlayer.modifiers;
			ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood");
			Building harvester = Resources.Load<Building>("Buildings/Harvester");
			ConnectivityNetwork road = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork("Road");

			Assert.True(manager.TriggerStaticEvent("lumber boom", agent));

			// The game's event difficulty is easy: +10% wood price, +20% harvester cost, +50% road cost.
			Assert.Equal(1.1f, modifiers.GetProductPriceModifier(wood, null), 3);
			Assert.Equal(1.2f, modifiers.GetBuildingCostModifier(harvester, null), 3);
			Assert.Equal(1.5f, modifiers.GetNetworkCostModifier(road), 3);
			Assert.Equal(1f, modifiers.GetProductPriceModifier(Resources.Load<ProductDefinition>("Products/Planks"), null));
			Assert.Contains("Lumber Boom: " + Data<StaticWorldEventData>("LumberBoom").description, Notices());
			Assert.False(manager.TriggerStaticEvent("Lumber Boom", agent), "a second one while it runs");

			scene.RunDays(6);
			Assert.DoesNotContain(agent.activeEvents, e => e.data.eventName == "Lumber Boom");
			Assert.Equal(1f, modifiers.GetProductPriceModifier(wood, null), 3);
			Assert.Equal(1f, modifiers.GetBuildingCostModifier(harvester, null), 3);
			Assert.Equal(1f, modifiers.GetNetworkCostModifier(road), 3);
			Assert.False(manager.TriggerStaticEvent("No Such Event", agent));
		}

		[Fact]
		public void ADynamicEventPickedForAMonthSetsAnObjectiveThatPaysWhenMetAndFailsWhenMissed()
		{
			GameScene scene = ReadyGame();
			int month = ManagerBehaviour<TimeManager>.instance.today.Month;
			while (ManagerBehaviour<TimeManager>.instance.today.Month == month)
			{
				scene.RunDays(1);
			}
			DynamicWorldEvent picked = agent.activeEvents.OfType<DynamicWorldEvent>().Single();
			Assert.Contains(picked.data.eventName + ": " + picked.data.description, Notices());
			agent.EndAllWithCondition(e => true);

			// Met: research a technology while the research event runs.
			Assert.True(manager.TriggerDynamicEvent("Invest in the Sciences", agent));
			Player.localPlayer.techTree.UnlockChain(Resources.Load<TechTreeUnlock>("TechTree/Planks"));
			scene.RunDays(1);
			Assert.Contains("Invest in the Sciences: completed", Notices());
			Assert.Equal(20000, WorldEventIncome());

			// Missed: no planks are made in the month of the plank event.
			Assert.True(manager.TriggerDynamicEvent("Plank Demand", agent));
			scene.RunDays(31);
			Assert.Contains("Plank Demand: failed", Notices());
			Assert.Equal(20000, WorldEventIncome());
		}
	}
}
