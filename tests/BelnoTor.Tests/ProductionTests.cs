/*
 * Drives a fresh game through the same clicks, keys and menus a player would use, then runs days
 * and checks what the economy did: gathering, research, factory output, pollution, query readouts,
 * storage reservations, trade and warehouse transfers. Small helpers wrap single interactions
 * (placing from a command menu, opening a building's panel, clicking a storage row, laying a road,
 * researching from the headquarters). PlaceChain combines them into a harvester, depot and factory
 * setup that several tests share. Every test must start a new game and place the headquarters
 * before anything else, since the helpers read engine singletons and Player.localPlayer, which
 * belong to the current scene.
 */
using System.Collections.Generic;
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;
using static BelnoTor.Tests.BuildingTests;

namespace BelnoTor.Tests
{
	/// <summary>
	/// xUnit runs tests that share a collection name one after another, which these tests need
	/// because they all use the same static engine managers.
	/// </summary>
	[Collection("Engine")]
	public class ProductionTests
	{
		private static ResourceNode Tree => Resources.Load<ResourceNode>("ResourceNodes/Tree");

		/// <summary>
		/// Reserved nodes don't count, so a tree already held by another harvester doesn't make a
		/// tile a valid site; trees are recognised by comparing each node's prefab reference with
		/// the loaded Tree asset.
		/// </summary>
		private static bool TreesWithin(int tile, int radius) => ResourceNode.All.Any(tile, radius, node => node.prefab == Tree && !node.reserved);

		/// <summary>A harvester's site: free trees within its radius.</summary>
		internal static bool ByTrees(int tile) => TreesWithin(tile, 4);

		/// <summary>
		/// Returns null where no building stands, which is how the tests detect a refused
		/// placement.
		/// </summary>
		private static Building At(int tile) => ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);

		private static ProductDefinition Product(string name) => Resources.Load<ProductDefinition>("Products/" + name);

		/// <summary>Picks the building from the command's menu and clicks it onto the first free tile of the region that passes the test.</summary>
		internal static int Place(string command, string buildingName, Region region, System.Func<int, bool> tileTest)
		{
			// The command opens the menu and the entry arms the building, so the click below
			// places it rather than selecting something.
			RunCommand(command);
			Entry(buildingName).Invoke();
			// The first argument of 2 asks FreeTile for the wider square of free ground around the
			// tile, within the given region.
			int tile = FreeTile(2, r => r == region, tileTest);
			ClickAt(tile);
			// The tile comes back even when the game refuses the building, so callers check
			// At(tile) for null.
			return tile;
		}

		/// <summary>
		/// Clicks a factory onto the first tile of the region that passes the test where its footprint (the
		/// three tiles up and right of its tile) and its entrance (below it) find free ground: a site beside
		/// other buildings, which Place's wider square of free ground round the tile misses.
		/// </summary>
		private static int PlaceFactory(Region region, System.Func<int, bool> tileTest)
		{
			RunCommand("Factories");
			Entry("Factory").Invoke();
			// Subtracting 1 moves one column left and subtracting World.Size moves one row down,
			// so the free tile found is the one diagonally up and right of the factory's own tile.
			// The test runs on the factory tile, and the road check on the tile below it, where
			// the entrance is. With a World.Size of 64, a found tile of 1000 places the factory at
			// 935 and checks its entrance at 871.
			int tile = FreeTile(1, r => r == region, t => tileTest(t - 1 - World.Size) && NetworksTests.CanHoldRoad(t - 1 - 2 * World.Size)) - 1 - World.Size;
			ClickAt(tile);
			return tile;
		}

		/// <summary>Clicks the middle of the building's footprint, which opens its panel.</summary>
		internal static T Panel<T>(Building building) where T : BuildingPanelModuleViewModel
		{
			var footprint = new List<int>();
			building.topology.GetAffectedTiles(footprint);
			// Taking index Count / 2 picks the middle tile; for a four-tile footprint that is
			// element 2.
			ClickAt(footprint[footprint.Count / 2]);
			// Single requires exactly one open panel for this building, and T is then found among
			// that panel's child modules.
			return Object.FindObjectsOfType<BuildingPanelViewModel>().Single(panel => panel.building == building).GetComponentInChildren<T>();
		}

		/// <summary>Clicks the button of the product's row in the storage tab of the building's panel.</summary>
		internal static void ClickStorageRow(Building building, ProductDefinition product, string button)
		{
			ProductStorageUIView storage = Panel<ProductStorageUIView>(building);
			// One frame lets the panel's data-bound product list fill its rows before they are
			// searched.
			EngineLoop.RunFrame();
			// Each row is matched by the product in its bound view model; Single fails if the
			// product has no row or has more than one.
			EconomyTests.Click(storage.transform.Find("Products").GetComponentsInChildren<UI.DataBindings.DataBindingListElement>().Single(row => ((ProductStorageUIView.ProductUIViewModel) row.cachedObject).product == product), button);
		}

		/// <summary>Drags a dirt road from the one building's entrance to the other's.</summary>
		internal static void LayRoad(Building from, Building to)
		{
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			NetworksTests.Drag(from.topology.GetAnyConnectionTile("Road", true), to.topology.GetAnyConnectionTile("Road", true));
		}

		/// <summary>Clicks the headquarters, the research tab of their panel and the technology's button.</summary>
		internal static void Research(string unlock)
		{
			Building hq = Player.localPlayer.hq;
			BuildingPanelViewModel panel = EconomyTests.ClickedPanel(hq);
			// The tab row's index is the position of the headquarters' research module in the
			// panel's module list.
			EconomyTests.ClickRow(panel, "Tabs", panel.modules.IndexOf(hq.GetComponent<Headquarters>().researchBuildingPanelModule), "Open");
			EconomyTests.Click(panel.GetComponentInChildren<ResearchPanelViewModel>(), unlock);
		}

		/// <summary>
		/// Holds the scene and the three placed buildings so a test can run days and inspect each
		/// of them.
		/// </summary>
		private sealed class Chain
		{
			public GameScene scene;
			public Building harvester, depot, factory;
		}

		/// <summary>Headquarters, a harvester by the trees, a depot beside it and a factory in the depot's reach (and in its pollution's reach of the harvester, if asked).</summary>
		private static Chain PlaceChain(bool factoryByHarvester = false, int seed = 7)
		{
			// The default seed is 7; the market test passes 10.
			var chain = new Chain { scene = NewGame(seed) };
			Region region = PlaceHeadquarters().region;
			chain.harvester = At(Place("Gatherers", "Harvester", region, t => ByTrees(t)));
			int near = chain.harvester.tile;
			// A squared distance of 25 keeps the depot within 5 tiles of the harvester.
			chain.depot = At(Place("Logistics", "Depot", region, t => Tile.DistanceSq(t, near) <= 25));
			chain.factory = At(factoryByHarvester
				? PlaceFactory(region, t => Tile.DistanceSq(t, chain.depot.tile) <= 100 && Tile.DistanceSq(t, near) <= 25)
				: Place("Factories", "Factory", region, t => Tile.DistanceSq(t, chain.depot.tile) <= 100));
			// Placing all three is checked here, so a seed with no fitting site fails at setup
			// rather than in a later assertion.
			Assert.All(new[] { chain.harvester, chain.depot, chain.factory }, Assert.NotNull);
			return chain;
		}

		[Fact]
		public void AHarvesterByTreesGathersWoodUntilTheNodeIsGoneAndASiteWithoutTreesIsRefused()
		{
			GameScene scene = NewGame();
			Region region = PlaceHeadquarters().region;

			int bare = Place("Gatherers", "Harvester", region, t => !TreesWithin(t, 5));
			// The bare site allows no tree within 5, one beyond the harvester's radius of 4, so
			// the placement is refused and the tooltip shows the reason.
			Assert.Null(At(bare));
			Assert.Contains("NO TREES WITHIN RANGE", Tooltip);

			int site = FreeTile(2, r => r == region, t => ByTrees(t));
			ClickAt(site);
			Building harvester = At(site);
			Assert.NotNull(harvester);
			scene.RunDays(2);
			// Before wood is researched, the harvester holds no node.
			Assert.Null(harvester.harvester.node);

			Research("Wood");
			scene.RunDays(2);
			ResourceNode node = harvester.harvester.node;
			Assert.Same(harvester.harvester, node.reserver);
			int amount = node.resourceAmount;
			scene.RunDays(2);
			Assert.True(node.resourceAmount < amount);
			Assert.True(harvester.storage.Count(Product("Wood")) > 0);

			// The player dumps the wood from the building panel so that the harvester goes on.
			int nodeTile = Tile.GetIndex(node.transform.position);
			// Unity's bool conversion of node turns false once the node object is destroyed, which
			// ends the loop; the 100-day cap stops it if that never happens.
			for (int days = 0; node && days < 100; days += 4)
			{
				ClickStorageRow(harvester, Product("Wood"), "Dump");
				scene.RunDays(4);
			}

			Assert.False(node);
			// Its tile no longer holds it (the map's tree spawner may have grown a new tree there since).
			Assert.NotSame(node, World.ResourceNodes.GetResource(nodeTile));
			// Emptying the storage again lets the harvester work, so within a day it holds a node
			// other than the exhausted one.
			ClickStorageRow(harvester, Product("Wood"), "Dump");
			scene.RunDays(1);
			Assert.NotSame(node, harvester.harvester.node);
		}

		[Fact]
		public void TheDepotFeedsTheFactoryWhichMakesPlanksOnlyOnceTheRecipeIsResearched()
		{
			Chain chain = PlaceChain();
			ProductDefinition wood = Product("Wood"), planks = Product("Planks");
			Recipe recipe = chain.factory.recipeUser.currentRecipe;
			TechTreeUnlock unlock = Resources.Load<TechTreeUnlock>("TechTree/Planks");

			Research("Wood");
			chain.scene.RunDays(5);
			// Before Planks is researched, the factory holds exactly 2 wood and makes nothing.
			Assert.Equal(2, chain.factory.storage.Count(wood));
			Assert.Equal(0, chain.factory.storage.Count(planks));
			Assert.False(Player.localPlayer.techTree.IsRecipeUnlocked(recipe));

			double before = Balance(Player.localPlayer);
			Research("Planks");
			// The research cost comes off the balance at the click, not when the research
			// finishes.
			Assert.Equal(before - unlock.researchCost, Balance(Player.localPlayer));
			Assert.True(Player.localPlayer.techTree.research.IsEnqueuedForResearch(unlock));
			chain.scene.RunDays(unlock.researchDays);
			Assert.True(Player.localPlayer.techTree.IsRecipeUnlocked(recipe));

			chain.scene.RunDays(4);
			Assert.True(chain.factory.storage.Count(planks) > 0);
			// Production is counted over the last five days up to today.
			Assert.True(chain.factory.recipeUser.GetProducedInRange(planks, ManagerBehaviour<TimeManager>.instance.today.AddDays(-5), ManagerBehaviour<TimeManager>.instance.today) > 0);
		}

		[Fact]
		public void TheQueryToolListsTheWorkingFactorysInformationAndItsPollutionRefusesAFactoryBesideIt()
		{
			Chain chain = PlaceChain();
			Research("Planks");
			chain.scene.RunDays(12);

			PressKey(KeyCode.Q);
			QueryToolUI queryTool = ManagerBehaviour<QueryToolUI>.instance;
			Assert.True(queryTool.active);
			PointAt(chain.factory.tile);
			Assert.Same(chain.factory, queryTool.currentContext);
			// The query lists exactly these four figures in this order, and the list view holds
			// one row per figure.
			Assert.Equal(new[] { "Storage", "Recipe", "Efficiency", "Pollution" }, queryTool.parameters.Select(p => p.name));
			Assert.StartsWith("Planks (", queryTool.parameters[1].value);
			Assert.Equal("100%", queryTool.parameters[2].value);
			Assert.Equal(4, queryTool.listLeaf.GetComponentsInChildren<UI.DataBindings.DataBindingListElement>().Length);

			PollutionManager pollution = ManagerBehaviour<PollutionManager>.instance;
			Assert.True(pollution.GetPollution(chain.factory.tile) > 0.5f);
			// Tile 0 serves as an unpolluted reference, showing pollution stays local.
			Assert.Equal(0f, pollution.GetPollution(0));
			// PlaceFactory only accepts tiles whose pollution is above 0.5, so the click lands on
			// polluted ground and must be refused.
			int polluted = PlaceFactory(chain.factory.region, t => pollution.GetPollution(t) > 0.5f);
			Assert.Null(At(polluted));
			Assert.Contains("TOO POLLUTED", Tooltip);
		}

		[Fact]
		public void TheFactorysPollutionLowersTheHarvesterBesideItsEfficiencyAndFadesOnceTheFactoryStops()
		{
			Chain chain = PlaceChain(factoryByHarvester: true);
			PollutionManager pollution = ManagerBehaviour<PollutionManager>.instance;
			PressKey(KeyCode.Q);
			QueryToolUI queryTool = ManagerBehaviour<QueryToolUI>.instance;
			PointAt(chain.harvester.tile);
			// Reads the current Efficiency text on each call, so later assertions see the updated
			// value.
			string Efficiency() => queryTool.parameters.Single(p => p.name == "Efficiency").value;
			Assert.Equal("100%", Efficiency());

			Research("Planks");
			chain.scene.RunDays(12);
			Assert.True(chain.factory.IsStateFlagSet(BuildingStateFlags.IsWorking));
			float polluted = pollution.GetPollution(chain.harvester.tile);
			Assert.True(polluted > 0.1f);
			// Efficiency is (1 - pollution) floored to a whole percent; a pollution of 0.237 shows
			// "76%".
			Assert.Equal(Mathf.FloorToInt((1f - polluted) * 100f) + "%", Efficiency());

			// Over the same days (the depot takes its wood away) the polluted harvester gathers less than a clean one.
			ProductDefinition wood = Product("Wood");
			// The clean harvester stands on a tile with zero pollution, so the only difference
			// between the two harvesters is pollution.
			Building clean = At(Place("Gatherers", "Harvester", chain.harvester.region, t => ByTrees(t) && pollution.GetPollution(t) == 0f));
			GameDate from = ManagerBehaviour<TimeManager>.instance.today;
			chain.scene.RunDays(4);
			GameDate to = ManagerBehaviour<TimeManager>.instance.today;
			Assert.True(chain.harvester.recipeUser.GetProducedInRange(wood, from, to) < clean.recipeUser.GetProducedInRange(wood, from, to));
			// Placing the clean harvester clicked elsewhere, so the pointer returns to the first
			// harvester before its Recipe figure is read.
			PointAt(chain.harvester.tile);
			// The query shows the harvester's fractional progress as its other figures.
			Assert.Matches(@"^Wood \(\d+\.\d\d/\d+\.\d\d days\)$", queryTool.parameters.Single(p => p.name == "Recipe").value);

			// Nothing takes the planks away: once its storage is full the factory stops.
			for (int days = 0; (chain.factory.IsStateFlagSet(BuildingStateFlags.IsWorking) || chain.factory.storage.FreeSpace(Product("Planks")) > 0) && days < 90; days++)
			{
				// Runs one day at a time until the factory stops and its planks storage is full,
				// or for at most 90 days.
				chain.scene.RunDays(1);
			}
			Assert.False(chain.factory.IsStateFlagSet(BuildingStateFlags.IsWorking));
			polluted = pollution.GetPollution(chain.harvester.tile);
			chain.scene.RunDays(4);
			// Once the factory stops, pollution falls by 0.05 a day, so four days take 0.2 off;
			// the comparison uses 3 decimal places.
			Assert.Equal(polluted - 4 * 0.05f, pollution.GetPollution(chain.harvester.tile), 3);
			// Efficiency follows the lower pollution: if pollution was 0.4 when the factory
			// stopped, it is now 0.2 and the figure reads "80%".
			Assert.Equal(Mathf.FloorToInt((1f - polluted + 0.2f) * 100f) + "%", Efficiency());
		}

		[Fact]
		public void TheFactorysPanelSendsItsPlanksToATownsMarketWhichBuysThemAndPaysThePlayer()
		{
			Chain chain = PlaceChain(seed: 10);
			Research("Planks");
			chain.scene.RunDays(12);
			ProductDefinition planks = Product("Planks");
			int made = chain.factory.storage.Count(planks);
			Assert.True(made > 0);
			// First fails if no town's shop sells planks, which the seed of 10 is chosen to
			// provide.
			Shop market = ManagerBehaviour<SettlementManager>.instance.settlements.SelectMany(town => town.buildings.shops).First(shop => shop.sold.Contains(planks));

			TimeManager time = ManagerBehaviour<TimeManager>.instance;
			GameDate from = time.today;

			// The storage's send picks a destination: the building clicked next.
			ClickStorageRow(chain.factory, planks, "SendTo");
			ClickAt(market.building.tile);
			// The manual destination holds a single slot, pointing at the market building's
			// logistics component.
			Assert.Same(market.building.logistics, chain.factory.manualDestinations.slots.Single().destination);

			// Nothing goes until a road joins the factory to the market.
			chain.scene.RunDays(1);
			Assert.Equal(0, market.GetSoldCount(Player.localPlayer, planks, from, time.today));
			// Without a road nothing leaves, so the stock is at least what was made before.
			Assert.True(chain.factory.storage.Count(planks) >= made);
			LayRoad(chain.factory, market.building);
			chain.scene.RunDays(1);
			int sold = market.GetSoldCount(Player.localPlayer, planks, from, time.today);
			Assert.True(sold >= made);
			MoneyBillCategory trade = ManagerBehaviour<MoneyManager>.instance.productTradeCategory;
			double income = Player.localPlayer.money.GetIncome(from, time.today, trade);
			Assert.True(income > 0);
			// The player's trade income over the period equals the market's sales figures for
			// planks.
			Assert.Equal(market.GetSalesFigures(Player.localPlayer, planks, from, time.today), income);
		}

		[Fact]
		public void AStorageKeepsToItsSlotsAndReservations()
		{
			Chain chain = PlaceChain();
			var storage = (ProductSpecificProductStorage) chain.factory.storage;
			ProductDefinition wood = Product("Wood");

			// The factory's wood slot takes 10, so only 10 of the 15 offered are stored.
			Assert.Equal(10, storage.Put(wood, 15));
			Assert.Equal(0, storage.FreeSpace(wood));
			Assert.False(storage.Reserve(wood, 1, StorageReservationType.PUT, Player.localPlayer, out _));

			Assert.True(storage.Reserve(wood, 4, StorageReservationType.PULL, Player.localPlayer, out StorageReservationHandle pull));
			// Reserved units for pulling drop out of Count at once, leaving 6 of 10.
			Assert.Equal(6, storage.Count(wood));
			// Only 6 unreserved units remain, so a pull of 7 can't be reserved.
			Assert.False(storage.CanReserve(wood, 7, StorageReservationType.PULL));
			Assert.Equal(4, storage.Pull(pull));
			Assert.Equal(6, storage.Count(wood));
			// A handle delivers its amount once; pulling it again yields 0.
			Assert.Equal(0, storage.Pull(pull));

			Assert.True(storage.Reserve(wood, 3, StorageReservationType.PUT, Player.localPlayer, out StorageReservationHandle put));
			// Free space counts stored units and put reservations: 10 - 6 - 3 = 1.
			Assert.Equal(1, storage.FreeSpace(wood));
			Assert.False(storage.CanReserve(wood, 2, StorageReservationType.PUT));
			storage.ReleaseReservation(put);
			// Releasing the put reservation gives its 3 back, for 4 free.
			Assert.Equal(4, storage.FreeSpace(wood));
		}

		[Fact]
		public void ResearchNeedsTheMoneyUnlocksWhatItRequiresAndRunsTheQueueInOrder()
		{
			GameScene scene = NewGame();
			PlaceHeadquarters();
			ITechTreeAgent techTree = Player.localPlayer.techTree;
			TechTreeUnlock wood = Resources.Load<TechTreeUnlock>("TechTree/Wood"), planks = Resources.Load<TechTreeUnlock>("TechTree/Planks");
			MoneyManager money = ManagerBehaviour<MoneyManager>.instance;
			double balance = Balance(Player.localPlayer);

			// One below the Planks cost, so the click is refused, nothing is queued and the
			// balance stays unchanged.
			money.SetBalance(Player.localPlayer.money, planks.researchCost - 1);
			Research("Planks");
			Assert.Empty(techTree.research.queue);
			Assert.Equal(planks.researchCost - 1, Balance(Player.localPlayer));

			money.SetBalance(Player.localPlayer.money, balance);
			Research("Planks");
			Research("Wood");
			Research("Planks");
			// The repeated Planks click adds no second entry, and only the Planks cost is charged.
			Assert.Equal(new[] { planks, wood }, techTree.research.queue);
			Assert.Equal(balance - planks.researchCost, Balance(Player.localPlayer));

			// One day short of the research time, Planks is still locked; the final day unlocks
			// both it and Wood.
			scene.RunDays(planks.researchDays - 1);
			Assert.False(techTree.IsUnlocked(planks));
			scene.RunDays(1);
			Assert.True(techTree.IsUnlocked(planks));
			Assert.True(techTree.IsUnlocked(wood));
			Assert.Empty(techTree.research.queue.Where(u => !techTree.IsUnlocked(u)));
		}

		[Fact]
		public void TheHarvestersPanelSendsItsWoodToTheWarehouseWhoseRadiusItStandsIn()
		{
			GameScene scene = NewGame();
			Region region = PlaceHeadquarters().region;

			// A warehouse's site with its entrance on a road, and a harvester's site by trees within the warehouse's radius (8), clear of its road and itself.
			List<int> Free(int size, System.Func<int, bool> test)
			{
				var tiles = new List<int>();
				// The test records each passing tile and returns false, so FreeTile scans the
				// whole region and its own result is ignored.
				FreeTile(size, r => r == region, t => { if (test(t)) tiles.Add(t); return false; });
				return tiles;
			}
			List<int> sites = Free(2, ByTrees), clear = Free(1, t => true);
			// A harvester site counts as apart when it lies outside a box around the road's middle
			// tile: more than 3 columns off, or below row middle-2, or above row middle+5, which
			// keeps it clear of the road and the warehouse.
			bool Apart(Vector2Int middle, Vector2Int site) => Mathf.Abs(site.x - middle.x) > 3 || site.y < middle.y - 2 || site.y > middle.y + 5;
			// The warehouse goes two rows above the road's middle tile, and at least one harvester
			// site must lie within squared distance 64 of it and apart from both.
			int middle = clear.First(m => clear.Contains(m + 2 * World.Size) && sites.Any(h => Tile.DistanceSq(m + 2 * World.Size, h) <= 64 && Apart(Tile.GetCoordinatesVector(m), Tile.GetCoordinatesVector(h))));
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			// A three-tile road through the middle tile, under the warehouse's entrance.
			NetworksTests.Drag(middle - 1, middle + 1);
			RunCommand("Logistics");
			Entry("Warehouse").Invoke();
			ClickAt(middle + 2 * World.Size);
			Building warehouse = At(middle + 2 * World.Size);
			Assert.NotNull(warehouse);

			RunCommand("Gatherers");
			Entry("Harvester").Invoke();
			// Sites must be by trees and within the warehouse's own range test.
			int site = FreeTile(2, r => r == region, t => ByTrees(t) && warehouse.GetComponent<Warehouse>().IsWithinRange(t));
			ClickAt(site);
			Building harvester = At(site);
			Assert.NotNull(harvester);
			LayRoad(harvester, warehouse);
			Research("Wood");
			scene.RunDays(3);
			ProductDefinition wood = Product("Wood");
			Assert.True(harvester.storage.Count(wood) > 0);
			ClickStorageRow(harvester, wood, "SendToWarehouse");
			// Sending to the warehouse empties the harvester's wood at the click, without any days
			// passing.
			Assert.Equal(0, harvester.storage.Count(wood));
			int amount = warehouse.storage.Count(wood);
			Assert.True(amount > 0);

			// The row's SendTo picks the warehouse clicked next, and the wood goes there by the road.
			scene.RunDays(3);
			ClickStorageRow(harvester, wood, "SendTo");
			ClickAt(warehouse.tile);
			scene.RunDays(2);
			// Unlike the direct send, this shipment travels by road, so the warehouse count rises
			// only after days pass.
			Assert.True(warehouse.storage.Count(wood) > amount);
		}
	}
}
