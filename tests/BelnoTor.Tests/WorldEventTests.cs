/*
 * Tests of world events run in a game scene. Static events, triggered by name or built in memory,
 * change the local player's modifiers (prices, costs, efficiency, recipe durations, market demand)
 * while they run and restore them when they end. Dynamic events set objectives that pay into the
 * world-event bill category when met and only notify when missed. The helpers build a ready game,
 * read notification texts, total world-event income and trigger events in a chosen region through
 * pooled creation parameters. The last tests check filters, the filter cache and objectives
 * against a built scene without a generated world.
 */
using System.Collections.Generic;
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
		/// <summary>
		/// Read on every use rather than cached, so it follows whichever scene the current test has
		/// built, including the one a saved game is loaded into.
		/// </summary>
		private static WorldEventManager manager => ManagerBehaviour<WorldEventManager>.instance;

		/// <summary>
		/// Events go to the local player unless a test passes another agent, as the rival's agent
		/// is passed below.
		/// </summary>
		private static IWorldEventAgent agent => Player.localPlayer.worldEvents;

		/// <summary>
		/// Loads from the WorldEvents resource folder; Unity returns null for a path with no asset
		/// of type T.
		/// </summary>
		private static T Data<T>(string path) where T : Object
		{
			return Resources.Load<T>("WorldEvents/" + path);
		}

		/// <summary>
		/// Seed 7, a 64-sized map and no AI rivals; the world generator's message becomes the
		/// assertion text if generation fails.
		/// </summary>
		private static GameScene ReadyGame()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, null, 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		/// <summary>
		/// Every notification's message as it stands; tests match whole texts, a prefix or suffix,
		/// or the last entry.
		/// </summary>
		private static string[] Notices()
		{
			return ManagerBehaviour<NotificationManager>.instance.notifications.Select(n => n.message).ToArray();
		}

		/// <summary>
		/// Totals world-event income from the first game date to today, so each check sees
		/// everything paid since the start; a missed objective leaves the total where the previous
		/// payout put it.
		/// </summary>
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

			// Succeeds with a lowercase name, while "Lumber Boom" below is refused for the running
			// event, so names match regardless of case.
			Assert.True(manager.TriggerStaticEvent("lumber boom", agent));

			// The game's event difficulty is easy: +10% wood price, +20% harvester cost, +50% road cost.
			Assert.Equal(1.1f, modifiers.GetProductPriceModifier(wood, null), 3);
			Assert.Equal(1.2f, modifiers.GetBuildingCostModifier(harvester, null), 3);
			Assert.Equal(1.5f, modifiers.GetNetworkCostModifier(road), 3);
			// The event's product filter does not select planks, so their modifier stays exactly
			// 1.
			Assert.Equal(1f, modifiers.GetProductPriceModifier(Resources.Load<ProductDefinition>("Products/Planks"), null));
			// The notice is the event name, a colon and the data's description.
			Assert.Contains("Lumber Boom: " + Data<StaticWorldEventData>("LumberBoom").description, Notices());
			Assert.False(manager.TriggerStaticEvent("Lumber Boom", agent), "a second one while it runs");

			// Six days are enough here for the event to end, and ending it puts each modifier back
			// to 1.
			scene.RunDays(6);
			Assert.DoesNotContain(agent.activeEvents, e => e.data.eventName == "Lumber Boom");
			Assert.Equal(1f, modifiers.GetProductPriceModifier(wood, null), 3);
			Assert.Equal(1f, modifiers.GetBuildingCostModifier(harvester, null), 3);
			Assert.Equal(1f, modifiers.GetNetworkCostModifier(road), 3);
			// An unknown name returns false rather than throwing.
			Assert.False(manager.TriggerStaticEvent("No Such Event", agent));
		}

		[Fact]
		public void ADynamicEventPickedForAMonthSetsAnObjectiveThatPaysWhenMetAndFailsWhenMissed()
		{
			GameScene scene = ReadyGame();
			int month = ManagerBehaviour<TimeManager>.instance.today.Month;
			// The monthly dynamic event is picked when the month turns, so days run until the
			// month number changes; Single then requires exactly one picked.
			while (ManagerBehaviour<TimeManager>.instance.today.Month == month)
			{
				scene.RunDays(1);
			}
			DynamicWorldEvent picked = agent.activeEvents.OfType<DynamicWorldEvent>().Single();
			// A dynamic notice adds the objective's own description after the event's description.
			Assert.Contains(picked.data.eventName + ": " + picked.data.description + " " + picked.dynamicData.objective.Description(picked), Notices());
			// Ends every active event so the events triggered next are the only ones running.
			agent.EndAllWithCondition(e => true);

			// Met: research a technology while the research event runs.
			Assert.True(manager.TriggerDynamicEvent("Invest in the Sciences", agent));
			// Researching while the research event runs meets its objective; one day's run lets
			// the check happen.
			Player.localPlayer.techTree.UnlockChain(Resources.Load<TechTreeUnlock>("TechTree/Planks"));
			scene.RunDays(1);
			Assert.Contains("Invest in the Sciences: completed", Notices());
			// The completed event's reward is the only world-event income so far.
			Assert.Equal(20000, WorldEventIncome());

			// Missed: no planks are made in the month of the plank event.
			Assert.True(manager.TriggerDynamicEvent("Plank Demand", agent));
			DynamicWorldEvent demand = agent.activeEvents.OfType<DynamicWorldEvent>().Single(e => e.data.eventName == "Plank Demand");
			var makePlanks = (ProductGenerationDynamicEventObjective)demand.dynamicData.objective;
			// The objective asks 20 planks and nothing of wood, which the filter leaves out.
			Assert.Equal(20, makePlanks.NeededProduct(demand, Resources.Load<ProductDefinition>("Products/Planks")));
			Assert.Equal(0, makePlanks.NeededProduct(demand, Resources.Load<ProductDefinition>("Products/Wood")));
			// Thirty-one days outlast the rest of any month, so the event ends with no planks
			// made.
			scene.RunDays(31);
			Assert.Contains("Plank Demand: failed", Notices());
			// A failed objective pays nothing: the total is still the earlier reward.
			Assert.Equal(20000, WorldEventIncome());
		}

		[Fact]
		public void ALoadedGameAppliesItsRunningEventsEffectsAgainAndEndsThem()
		{
			ReadyGame();
			Assert.True(manager.TriggerStaticEvent("Lumber Boom", agent));
			// Saved while the boom runs; the loaded game must apply its price effect again, then
			// end it on schedule.
			string path = SavegameTests.Quicksave();

			GameScene loaded = GameSceneFixture.BuildScene();
			loaded.LoadGame(path);
			Assert.True(loaded.RunUntilWorldReady());
			ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood");
			Assert.Equal(1.1f, Player.localPlayer.modifiers.GetProductPriceModifier(wood, null), 3);
			loaded.RunDays(6);
			Assert.Equal(1f, Player.localPlayer.modifiers.GetProductPriceModifier(wood, null), 3);
		}

		/// <summary>
		/// Wraps the effects in an in-memory event and triggers it for the local player in one
		/// region, so effects with a Region where-filter reach that region only.
		/// </summary>
		private static void TriggerIn(Region region, params WorldEventEffectData[] effects)
		{
			WorldEventCreationParams parameters = WorldEventCreationParams.GetFromPool();
			parameters.region = region;
			Assert.True(manager.TriggerStaticEvent(EventWith(effects), agent, parameters));
		}

		/// <summary>A new game with the local player's headquarters and a factory in its region, placed through the construction bar.</summary>
		private static Building PlaceFactory(out GameScene scene)
		{
			scene = BuildingTests.NewGame();
			Region region = BuildingTests.PlaceHeadquarters().region;
			BuildingTests.RunCommand("Factories");
			BuildingTests.Entry("Factory").Invoke();
			int tile = BuildingTests.FreeTile(2, r => r == region);
			BuildingTests.ClickAt(tile);
			return ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);
		}

		/// <summary>
		/// Triggers through the dynamic events directly and returns the one active event of that
		/// name; Single fails if the name is running twice.
		/// </summary>
		private static DynamicWorldEvent TriggerDynamicIn(Region region, string eventName)
		{
			WorldEventCreationParams parameters = WorldEventCreationParams.GetFromPool();
			parameters.region = region;
			Assert.True(manager.dynamicEvents.TriggerEvent(eventName, agent, parameters));
			return agent.activeEvents.OfType<DynamicWorldEvent>().Single(e => e.data.eventName == eventName);
		}

		[Fact]
		public void EfficiencyAndRecipeDurationEffectsChangeTheSelectedBuildingsAndRecipesInTheEventsRegionOnly()
		{
			Building factory = PlaceFactory(out GameScene scene);
			Region region = factory.region;
			BuildingEfficiency efficiency = factory.GetComponent<BuildingEfficiency>();
			Player.localPlayer.techTree.UnlockChain(Resources.Load<TechTreeUnlock>("TechTree/Planks"));
			var factories = new WorldEventBuildingFilter { fromBuildings = new[] { Resources.Load<Building>("Buildings/Factory") } };
			var planksRecipe = new WorldEventRecipeFilter { fromRecipes = new[] { Resources.Load<Recipe>("Recipes/Planks") } };

			// An event in another region leaves this factory at its base efficiency.
			TriggerIn(ManagerBehaviour<RegionManager>.instance.regions.First(r => r != region), new WorldEventEffectData { type = WorldEventEffectType.BuildingEfficiency, modifier = 50, whereFilter = WorldEventEffectWhereFilter.Region, buildingFilter = factories });
			Assert.Equal(1f, efficiency.efficiency, 3);
			// A modifier of 50 adds half: efficiency 1 becomes 1.5; a duration modifier of 100
			// doubles the planks recipe.
			TriggerIn(region,
				new WorldEventEffectData { type = WorldEventEffectType.BuildingEfficiency, modifier = 50, whereFilter = WorldEventEffectWhereFilter.Region, buildingFilter = factories },
				new WorldEventEffectData { type = WorldEventEffectType.RecipeDuration, modifier = 100, whereFilter = WorldEventEffectWhereFilter.Region, recipeFilter = planksRecipe });
			Assert.Equal(1.5f, efficiency.efficiency, 3);

			// Planks take four days' work instead of two, which the factory at 150% does in three days.
			ProductDefinition planks = Resources.Load<ProductDefinition>("Products/Planks");
			// Four days of work at 1.5 a day: 3 done after two days, 4.5 after three, so the
			// single plank appears on the third day.
			factory.storage.Put(Resources.Load<ProductDefinition>("Products/Wood"), 2, Player.localPlayer);
			scene.RunDays(2);
			Assert.Equal(0, factory.storage.Count(planks));
			scene.RunDays(1);
			Assert.Equal(1, factory.storage.Count(planks));

			// Ending the events drops the efficiency effect.
			agent.EndAllWithCondition(e => true);
			Assert.Equal(1f, efficiency.efficiency, 3);
		}

		[Fact]
		public void AnEfficiencyObjectiveAsksForAHarvesterAndIsMetByTheEventsActorsOneAndNotByARivals()
		{
			// One AI rival, which has built a harvester within five days.
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 1);
			Assert.True(scene.RunUntilWorldReady());
			Region region = BuildingTests.PlaceHeadquarters().region;
			scene.RunDays(5);
			AiPlayer rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			Assert.Contains(rival.buildings, b => b.buildingName == "Harvester");
			var harvesters = new WorldEventBuildingFilter { fromBuildings = new[] { Resources.Load<Building>("Buildings/Harvester") } };
			// A factory of effect data, so each trigger gets its own instance.
			System.Func<WorldEventEffectData> raise = () => new WorldEventEffectData { type = WorldEventEffectType.BuildingEfficiency, modifier = 50, whereFilter = WorldEventEffectWhereFilter.Region, buildingFilter = harvesters };

			// The player's event in the rival's region: the rival's harvester working better meets nothing.
			TriggerDynamicIn(rival.hq.region, "Efficient Works");
			WorldEventCreationParams parameters = WorldEventCreationParams.GetFromPool();
			parameters.region = rival.hq.region;
			Assert.True(manager.TriggerStaticEvent(EventWith(raise()), rival.worldEvents, parameters));
			scene.RunDays(2);
			Assert.DoesNotContain("Efficient Works: completed", Notices());
			// Cleared so the next TriggerDynamicIn finds only the new event.
			agent.EndAllWithCondition(e => true);

			// Beside the player's factory (whose efficiency nothing in play raises) it asks for a harvester.
			BuildingTests.RunCommand("Factories");
			BuildingTests.Entry("Factory").Invoke();
			BuildingTests.ClickAt(BuildingTests.FreeTile(2, r => r == region));
			TriggerDynamicIn(region, "Efficient Works");
			// The objective text names the building sought and the region's town.
			Assert.EndsWith("Raise the efficiency of Harvester near " + region.settlement.settlementName + ".", Notices().Last());
			// The harvester stands a day before the raise, then a further day lets the completion
			// be seen.
			BuildingTests.PlaceHarvester(region);
			scene.RunDays(1);
			TriggerIn(region, raise());
			scene.RunDays(1);
			Assert.Contains("Efficient Works: completed", Notices());
		}

		/// <summary>The towns laid out at world ready (a region centred on the map's edge has no room for one).</summary>
		private static Settlement[] Towns()
		{
			// Skips settlements with no houses.
			return ManagerBehaviour<SettlementManager>.instance.settlements.Cast<Settlement>().Where(s => s.buildings.houses.Count > 0).ToArray();
		}

		[Fact]
		public void ADemandEventInATownsRegionLowersWhatItsMarketTakesAndPaysForUntilItEnds()
		{
			GameScene scene = ReadyGame();
			scene.RunDays(1);
			Settlement town = Towns()[0], other = Towns()[1];
			ProductDefinition planks = Resources.Load<ProductDefinition>("Products/Planks");
			// The first of the town's shops that sells planks.
			Shop market = town.buildings.shops.First(s => s.sold.Contains(planks));
			IActor player = Player.localPlayer;
			int demand = town.productStatistics.GetDemand(planks, player), otherDemand = other.productStatistics.GetDemand(planks, player);
			// The market pays for ten planks put into its empty storage.
			System.Func<double> sale = () =>
			{
				double before = BuildingTests.Balance(player);
				market.storage.Put(planks, 10, player);
				market.storage.Clear(planks);
				return BuildingTests.Balance(player) - before;
			};
			double fullPrice = sale();

			// Only planks; empty tag and category lists add nothing.
			var planksOnly = new WorldEventProductFilter { fromProducts = new[] { planks }, fromTags = new ProductTag[0], categoryRestrictions = new DataCategory[0] };
			TriggerIn(town.region, new WorldEventEffectData { type = WorldEventEffectType.ProductDemand, modifier = -50, whereFilter = WorldEventEffectWhereFilter.Region, productFilter = planksOnly });
			// A modifier of -50 halves the demand with integer division, so 7 would become 3; the
			// other town's demand is unchanged.
			Assert.Equal(demand / 2, town.productStatistics.GetDemand(planks, player));
			Assert.Equal(otherDemand, other.productStatistics.GetDemand(planks, player));
			Assert.True(sale() < fullPrice);

			agent.EndAllWithCondition(e => true);
			// Once the event ends the sale pays exactly the first amount again.
			Assert.Equal(fullPrice, sale());
			Assert.Equal(demand, town.productStatistics.GetDemand(planks, player));
		}

		[Fact]
		public void ASettlementDeliveryEventCompletesAndPaysOnceTheFactorysPanelSendsTheTownHallItsPlanks()
		{
			Building factory = PlaceFactory(out GameScene scene);
			scene.RunDays(1);
			Building townHall = Towns()[0].region.regionalBuilding;
			ProductDefinition planks = Resources.Load<ProductDefinition>("Products/Planks");
			DynamicWorldEvent shortage = TriggerDynamicIn(townHall.region, "Plank Shortage");
			// Its notice says which town wants what.
			Assert.Contains(Notices(), n => n.StartsWith("Plank Shortage: A town runs short of planks. Deliver to " + Towns()[0].settlementName + ": 10 Planks"));

			// The factory's stock (making planks is the production chain's job); its panel sends them to the building clicked next.
			factory.storage.Put(planks, 6);
			ProductionTests.ClickStorageRow(factory, planks, "SendTo");
			BuildingTests.ClickAt(townHall.tile);
			ProductionTests.LayRoad(factory, townHall);
			scene.RunDays(1);
			// Six of the ten planks have arrived, so four remain needed and the event still runs.
			Assert.Equal(4, ((SettlementDeliveryDynamicEventObjective)shortage.dynamicData.objective).NeededProduct(shortage, planks));
			Assert.Contains(shortage, agent.activeEvents);

			// Delivered at this day's end, seen met at the next one's.
			factory.storage.Put(planks, 4);
			scene.RunDays(2);
			Assert.Contains("Plank Shortage: completed", Notices());
			// One reward, the only world-event income in this game.
			Assert.Equal(20000, WorldEventIncome());
		}

		/// <summary>
		/// An in-memory event named "Test" with effects only on its easy difficulty, the one events
		/// use when no difficulty is passed, as in the tests above.
		/// </summary>
		private static StaticWorldEventData EventWith(params WorldEventEffectData[] effects)
		{
			StaticWorldEventData data = ScriptableObject.CreateInstance<StaticWorldEventData>();
			data.eventName = "Test";
			data.easy = new WorldEventDataDifficulty { effects = effects.ToList() };
			return data;
		}

		[Fact]
		public void FiltersSelectByListTagCategoryProducerOrResultAndExceptionsWin()
		{
			// Only the scene is built; filters and the cache need loaded assets, not a world.
			GameSceneFixture.BuildScene();
			ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood"), planks = Resources.Load<ProductDefinition>("Products/Planks");
			// Selection by the Raw tag takes wood and not planks; null is never selected.
			var products = new WorldEventProductFilter { fromProducts = new ProductDefinition[0], fromTags = new[] { Resources.Load<ProductTag>("Products/Tags/Raw") }, categoryRestrictions = new DataCategory[0] };
			Assert.True(products.FilterProduct(wood));
			Assert.False(products.FilterProduct(planks));
			Assert.False(products.FilterProduct(null));
			// A category list selects planks too, through their Goods category.
			products.categoryRestrictions = new DataCategory[] { Resources.Load<ProductCategory>("Products/Categories/Goods") };
			Assert.True(products.FilterProduct(planks));

			Building harvester = Resources.Load<Building>("Buildings/Harvester");
			// Everything except the harvester: the exception wins over fromAll.
			var buildings = new WorldEventBuildingFilter { fromAll = true, exceptBuildings = new[] { harvester } };
			var recipes = new WorldEventRecipeFilter { resultProducts = new[] { planks } };
			var cache = new WorldEventFilterCache();
			// The cache resolves each effect's filter once; indexing by the filter yields the
			// selected assets, here only the planks recipe for a planks result.
			cache.Initialize(new[] { EventWith(new WorldEventEffectData { type = WorldEventEffectType.BuildingCost, buildingFilter = buildings }, new WorldEventEffectData { type = WorldEventEffectType.RecipeDuration, recipeFilter = recipes }) }, new DynamicWorldEventData[0], 0);
			Assert.Contains(Resources.Load<Building>("Buildings/Factory"), cache[buildings]);
			Assert.DoesNotContain(harvester, cache[buildings]);
			Assert.Equal(new object[] { Resources.Load<Recipe>("Recipes/Planks") }, cache[recipes]);
		}

		[Fact]
		public void EffectsScaleWithDifficultyTakeAScenariosChoiceOrOneAtRandomAndEventsNeedTheirCatalysts()
		{
			ReadyGame();
			ActorModifiers modifiers = Player.localPlayer.modifiers;
			ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood"), planks = Resources.Load<ProductDefinition>("Products/Planks");
			WorldEventCreationParams hard = WorldEventCreationParams.GetFromPool();
			// Difficulty 2 raises the planks price by 30%, against 10% on easy, and the scenario's
			// setting makes planks the target instead of wood.
			hard.difficulty = 2;
			hard.settings = new[] { new WorldEventEffectBuildSettings { products = new List<ProductDefinition> { planks } } };
			Assert.True(manager.TriggerStaticEvent(Data<StaticWorldEventData>("LumberBoom"), agent, hard));
			Assert.Equal(1.3f, modifiers.GetProductPriceModifier(planks, null), 3);
			Assert.Equal(1f, modifiers.GetProductPriceModifier(wood, null), 3);
			agent.EndAllWithCondition(e => true);
			Assert.Equal(1f, modifiers.GetProductPriceModifier(planks, null), 3);

			// One random product of all; exactly one price then sits above 1.
			var oneOfAll = new WorldEventProductFilter { fromAll = true, amount = WorldEventEffectFilterAmount.OneRandomElement };
			Assert.True(manager.TriggerStaticEvent(EventWith(new WorldEventEffectData { type = WorldEventEffectType.ProductPrice, modifier = 50, productFilter = oneOfAll }), agent));
			Assert.Single(GameData.instance.GetAssets<ProductDefinition>(), p => modifiers.GetProductPriceModifier(p, null) > 1f);

			// The loaded asset itself, so each catalyst list changed here is set back to null
			// before moving on.
			DynamicWorldEventData research = Data<DynamicWorldEventData>("Research");
			Assert.True(manager.IsEligible(research, agent));
			// The player owns no harvester, so the event is not eligible.
			research.catalystBuildings = new List<Building> { Resources.Load<Building>("Buildings/Harvester") };
			Assert.False(manager.IsEligible(research, agent));
			research.catalystBuildings = null;
			research.catalystTechnologies = new List<TechTreeUnlock> { Resources.Load<TechTreeUnlock>("TechTree/Planks") };
			// The planks technology is a catalyst until it is researched.
			Assert.False(manager.IsEligible(research, agent));
			Player.localPlayer.techTree.UnlockChain(research.catalystTechnologies[0]);
			Assert.True(manager.IsEligible(research, agent));
			research.catalystTechnologies = null;
			Assert.True(manager.TriggerDynamicEvent("Invest in the Sciences", agent));
			// An event that is already running is not eligible again.
			Assert.False(manager.IsEligible(research, agent), "already running");
		}

		[Fact]
		public void ObjectivesMatchTheirEfficiencyProductsAndResearch()
		{
			GameSceneFixture.BuildScene();
			var objective = ScriptableObject.CreateInstance<BuildingEfficiencyDynamicEventObjective>();
			// Relative target of 0.2 against a base efficiency of 0.5.
			objective.efficiencyTarget = new BuildingEfficiencyDynamicEventObjective.ObjectiveEfficiencyTarget { target = 0.2f, targetType = BuildingEfficiencyDynamicEventObjective.ObjectiveEfficiencyTarget.EfficiencyTargetType.RELATIVE };
			BuildingEfficiency efficiency = new GameObject("Works", typeof(Building)).AddComponent<BuildingEfficiency>();
			efficiency.baseEfficiency = 0.5f;
			// The asserts fit a rise from the second argument to the base: from 0.2 the rise is
			// 0.3, enough; from 0.4 only 0.1; a drop target is not met by a rise; an absolute
			// target of 0.5 is met from 0.
			Assert.True(objective.TargetFullfilled(efficiency, 0.2f));
			Assert.False(objective.TargetFullfilled(efficiency, 0.4f), "too small a rise");
			objective.efficiencyTarget.target = -0.2f;
			Assert.False(objective.TargetFullfilled(efficiency, 0.2f), "a rise for a drop");
			objective.efficiencyTarget.targetType = BuildingEfficiencyDynamicEventObjective.ObjectiveEfficiencyTarget.EfficiencyTargetType.ABSOLUTE;
			objective.efficiencyTarget.target = 0.5f;
			Assert.True(objective.TargetFullfilled(efficiency, 0f));

			// The delivery objective takes planks and names its target after them; the generation
			// objective rejects wood.
			Assert.True(Data<SettlementDeliveryDynamicEventObjective>("Objectives/Delivery").FilterProduct(Resources.Load<ProductDefinition>("Products/Planks"), out ObjectiveProductTarget target));
			Assert.Equal("Planks", target.targetName);
			Assert.False(Data<ProductGenerationDynamicEventObjective>("Objectives/Generation").FilterProduct(Resources.Load<ProductDefinition>("Products/Wood"), out target));

			ResearchDynamicEventObjective.ObjectiveResearchTarget research = Data<ResearchDynamicEventObjective>("Objectives/Research").target;
			// The research target takes planks and not wood until the whole tech tree is listed;
			// the list is reset because the asset is shared.
			Assert.True(research.FilterUnlock(Resources.Load<TechTreeUnlock>("TechTree/Planks")));
			Assert.False(research.FilterUnlock(Resources.Load<TechTreeUnlock>("TechTree/Wood")));
			research.fromTechTrees = new[] { Resources.Load<TechTree>("TechTree/Tree") };
			Assert.True(research.FilterUnlock(Resources.Load<TechTreeUnlock>("TechTree/Wood")));
			research.fromTechTrees = null;
		}
	}
}
