using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>The rivals' jobs from the host's scene, then the rules they rest on.</summary>
	[Collection("Engine")]
	public class AiTests
	{
		private static AiPlayerManager manager => ManagerBehaviour<AiPlayerManager>.instance;

		private static GameScene ReadyGame(int aiCount = 2, int seed = 7, int size = 64)
		{
			GameScene scene = GameSceneFixture.NewGame(seed, size, null, aiCount);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		/// <summary>A ready game where the player's headquarters stand and the rivals had 3 days to build theirs.</summary>
		private static GameScene StartedGame(int aiCount, int seed, int size = 64)
		{
			GameScene scene = ReadyGame(aiCount, seed, size);
			Assert.True(AiUi.PlaceLocalHeadquarters());
			scene.RunDays(3);
			return scene;
		}

		[Fact]
		public void RivalsAreSpawnedAndGetTheirStartRegionsOnceTheLocalHeadquartersStands()
		{
			GameScene scene = ReadyGame();
			Assert.Equal(2, manager.aiPlayers.count);
			Color playerColor = GameData.instance.GetAssets<PlayerColors>().First().colors[GameOptions.playerColorIndex];
			foreach (AiPlayer ai in manager.aiPlayers)
			{
				Assert.False(string.IsNullOrEmpty(ai.actorName));
				Assert.NotNull(ai.personality);
				Assert.NotEqual(playerColor, ai.color);
			}

			scene.RunDays(3);
			Assert.All(manager.aiPlayers, ai => Assert.False(ai.hqBuilt));

			Building hq = BuildingTests.PlaceHeadquarters();
			scene.RunDays(3);
			foreach (AiPlayer ai in manager.aiPlayers)
			{
				Assert.True(ai.hqBuilt, ai.actorName + " has no headquarters");
				Assert.Equal(ai.hq.region, Assert.Single(ai.ownedRegions));
				Assert.NotEqual(hq.region, ai.hq.region);
			}
			Assert.NotEqual(manager.aiPlayers[0].hq.region, manager.aiPlayers[1].hq.region);
		}

		[Fact]
		public void EachRivalBuildsTheChainForWhatItsTownsMarketSellsEarnsFromItsSalesAndDeliversAContractItWon()
		{
			// In seed 1 each rival's town leaves room for its chain; in seed 6 a rival's only room for its factory lies away from its town.
			foreach (int seed in new[] { 6, 1 })
			{
				GameScene scene = StartedGame(2, seed);
				GameDate start = ManagerBehaviour<TimeManager>.instance.today;
				scene.RunDays(15);
				ProductDefinition planks = Resources.Load<ProductDefinition>("Products/Planks");
				ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood");
				ProductDefinition fish = Resources.Load<ProductDefinition>("Products/Fish");
				GameDate today = ManagerBehaviour<TimeManager>.instance.today;
				foreach (AiPlayer ai in manager.aiPlayers)
				{
					// The market sells fish and planks: a rival whose region has fish gathers them, the other makes planks of its wood.
					ProductDefinition goal = ai.GetBehaviourTreeState().productGoals[0].product;
					Assert.Equal(ai.hq.region.IsResourceAvailable(fish) ? fish : planks, goal);
					Assert.Equal(goal == fish ? new[] { "Fish harvester", "Warehouse" } : new[] { "Factory", "Harvester", "Warehouse" }, ai.buildings.Where(b => b != ai.hq).Select(b => b.buildingName).OrderBy(n => n));
					foreach (ProductDefinition product in goal == fish ? new[] { fish } : new[] { wood, planks })
					{
						RecipeUser maker = ai.buildings.recipeUsers.Single(r => r.currentRecipe.result.entries[0].definition == product);
						Assert.True(maker.GetProducedInRange(product, start, today) > 0, ai.actorName + " made no " + product.productName);
					}
					Assert.True(ai.money.GetIncome(start, today, ManagerBehaviour<MoneyManager>.instance.productTradeCategory) > 0, ai.actorName + " sold nothing");
				}
			}
			// The rivals bid for a town's planks contract up to what it pays above the market; the winner delivers.
			Assert.Contains(manager.aiPlayers, ai => ai.contracts.activeContracts.Any(c => c.product == Resources.Load<ProductDefinition>("Products/Planks") && c.delivered > 0));
		}

		[Fact]
		public void ARivalWhoseHarvesterStandsOutsideItsWarehousesRangeSendsItsWoodThereByAManualRoute()
		{
			// In seed 2 a rival's harvester lands outside its warehouse's range.
			GameScene scene = StartedGame(2, 2);
			GameDate start = ManagerBehaviour<TimeManager>.instance.today;
			scene.RunDays(3);

			Building Of(AiPlayer ai, string name) => ai.buildings.Single(b => b.buildingName == name);
			AiPlayer rival = manager.aiPlayers.Single(ai => !Of(ai, "Warehouse").GetComponent<Warehouse>().IsWithinRange(Of(ai, "Harvester").tile));
			ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood");
			Building harvester = Of(rival, "Harvester");
			Building warehouse = Of(rival, "Warehouse");
			ManualDestinationSlot route = Assert.Single(harvester.GetComponent<ManualDestinationManager>().slots);
			Assert.Same(wood, route.product);
			Assert.Same(warehouse.logistics, route.destination);
			Assert.True(harvester.recipeUser.GetProducedInRange(wood, start, ManagerBehaviour<TimeManager>.instance.today) > 0);
			Assert.Equal(0, harvester.storage.Count(wood));
			Assert.True(warehouse.storage.Count(wood) > 0);
			// Neither rival stalls: each goes on to its factory, which stands within its warehouse's range and makes planks.
			scene.RunDays(12);
			ProductDefinition planks = Resources.Load<ProductDefinition>("Products/Planks");
			foreach (AiPlayer ai in manager.aiPlayers)
			{
				Assert.True(Of(ai, "Warehouse").GetComponent<Warehouse>().IsWithinRange(Of(ai, "Factory").tile), ai.actorName + "'s factory stands outside its warehouse's range");
				Assert.True(Of(ai, "Factory").recipeUser.GetProducedInRange(planks, start, ManagerBehaviour<TimeManager>.instance.today) > 0, ai.actorName + " made no planks");
			}
		}

		[Fact]
		public void ARivalOutbidsThePlayerForAPermitAndSellsThatRegionButNotItsHeadquartersOnOffer()
		{
			// A world where a free region holds a building whose panel opens the region tab.
			GameScene scene = StartedGame(1, 7, 96);
			AiPlayer rival = manager.aiPlayers[0];
			PermitManager permits = PermitManager.instance;

			// The player opens a permit auction in the region tab; the rival's auctions agent outbids it.
			// A rival refuses to sell a region while it handles a contract there: a town whose contract the
			// rival neither holds nor can win before the permit's auction ends comes first (no town offers
			// while an auction waits).
			AuctionsManager auctions = ManagerBehaviour<AuctionsManager>.instance;
			Region region = RegionManager.instance.regions.Where(r => permits.GetPermitOwner(r) == null && Object.FindObjectsOfType<Building>().Any(b => b.region == r))
				.OrderBy(r => rival.contracts.activeContracts.Any(c => c.target.building.region == r)
					|| auctions.auctionQueue.Append(auctions.currentAuction).Any(a => (a?.reward as ContractAuctionReward)?.contract.target.building.region == r)).First();
			EconomyTests.Click(EconomyTests.RegionTab(region), "AuctionPermit");
			Auction auction = EconomyTests.RunUntilPermitAuction(region);
			while (auctions.currentAuction == auction)
			{
				EngineLoop.RunFrame();
			}
			Assert.Same(rival, permits.GetPermitOwner(region));
			Assert.Contains(region, rival.ownedRegions);

			// The player's purchase offers go to the rival's region purchase agent.
			Region home = rival.hq.region;
			EconomyTests.Click(EconomyTests.RegionTab(home), "PurchasePermit");
			Assert.Same(rival, permits.GetPermitOwner(home));
			Assert.True(home.permitPurchaseCooldown > 0);
			// Another region is sold at the agent's chance; a refusal waits out its cooldown.
			double balance = 0;
			for (int offer = 0; offer < 5 && permits.GetPermitOwner(region) == rival; offer++)
			{
				while (region.permitPurchaseCooldown > 0 || rival.contracts.activeContracts.Any(c => c.target.building.region == region))
				{
					scene.RunDays(1);
				}
				balance = BuildingTests.Balance(Player.localPlayer);
				EconomyTests.Click(EconomyTests.RegionTab(region), "PurchasePermit");
			}
			Assert.Same(Player.localPlayer, permits.GetPermitOwner(region));
			Assert.Equal(balance - permits.GetPermitCost(region), BuildingTests.Balance(Player.localPlayer));
		}

		[Fact]
		public void ARegionTheRivalBuysFromThePlayerIsClearedOfThePlayersRoadsDownToItsLastTiles()
		{
			StartedGame(1, 7);
			AiPlayer rival = manager.aiPlayers[0];
			// The rival scans a bought region's tiles in batches; the player's road lies on tiles of the last, partial batch.
			int batch = rival.Get<AiPlayerRegionPurchaseAgent>().scannedTilesPerFrame;
			System.Collections.Generic.List<int> Tail(Region r) => r.tiles.Skip(r.tiles.count / batch * batch).ToList();
			bool Free(Region r, int t) => Tail(r).Contains(t) && NetworksTests.CanHoldRoad(t) && !NetworksTests.Roads.At(t);
			bool Fits(Region r, int t) => Free(r, t) && Free(r, t + 1);
			Region region = RegionManager.instance.regions.First(r => PermitManager.instance.GetPermitOwner(r) == null && Tail(r).Any(t => Fits(r, t)));
			int start = Tail(region).First(t => Fits(region, t));
			int[] road = { start, start + 1 };
			// The player holds the region's permit (as after winning its auction) and drags a road there.
			PermitManager.instance.GrantPermitToActor(region, PermitManager.instance.fullPermit, Player.localPlayer);
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			NetworksTests.Drag(road[0], road[1]);
			Assert.All(road, t => Assert.Same(Player.localPlayer, NetworksTests.Roads.GetOwner(t)));

			// The rival's offer for the region, accepted in its window; the rival takes the region on once it has cleared it.
			Player.localPlayer.Get<LocalPlayerPurchaseOfferAgent>().DebugForceRandomOffer();
			EconomyTests.Click(Object.FindObjectOfType<PermitPurchaseOfferWindowViewModel>(true), "Accept");
			Assert.Same(rival, PermitManager.instance.GetPermitOwner(region));
			for (int frame = 0; frame < 10000 && !rival.ownedRegions.Contains(region); frame++)
			{
				EngineLoop.RunFrame();
			}
			Assert.Contains(region, rival.ownedRegions);
			Assert.All(road, t => Assert.False(NetworksTests.Roads.At(t), "road left at " + Tile.GetCoordinates(t)));
		}

		[Fact]
		public void ARivalWorthFiveTimesThePlayerBuysABundleOfThePlayersCompany()
		{
			// A world with many free regions: the rival holds their permits (as after winning their auctions).
			GameScene scene = StartedGame(1, 1, 128);
			AiPlayer rival = manager.aiPlayers[0];
			foreach (Region free in RegionManager.instance.regions.Where(r => PermitManager.instance.GetPermitOwner(r) == null))
			{
				PermitManager.instance.GrantPermitToActor(free, PermitManager.instance.fullPermit, rival);
			}
			CompanySharesAgent company = Player.localPlayer.Get<CompanySharesAgent>();
			int price = company.GetBundlePurchasePrice(company.bundles[0]);
			Assert.True(price <= rival.Get<AiPlayerCompanySharesAgent>().GetBundlePurchasePrice(rival.Get<CompanySharesAgent>().bundles[0]) * 0.2f);

			// The agent's cooldown ends at the day's end.
			typeof(AiPlayerCompanySharesAgent).GetField("_cooldownInDays", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(rival.Get<AiPlayerCompanySharesAgent>(), 1);
			double balance = BuildingTests.Balance(rival);
			scene.RunDays(1);
			Assert.Single(company.bundles, b => b.owner == rival);
			Assert.Equal(balance - price, BuildingTests.Balance(rival));
		}

		[Fact]
		public void TheDebugPanelShowsTheFirstRivalsRegionsWhileTheRivalsAreDebugged()
		{
			GameScene scene = ReadyGame(1);
			Assert.True(AiUi.PlaceLocalHeadquarters());
			AiDebugPanel panel = Object.FindObjectOfType<AiDebugPanel>();
			scene.RunDays(3);
			Assert.Empty(panel.regions);

			AiPlayerRunner.debugAI = true;
			try
			{
				EngineLoop.RunFrame();
			}
			finally
			{
				AiPlayerRunner.debugAI = false;
			}

			AiPlayer rival = manager.aiPlayers[0];
			Assert.Same(rival, panel.player);
			AiDebugPanelRegionViewModel row = Assert.Single(panel.regions);
			Assert.Equal(rival.hq.region.settlement.settlementName, row.regionName);
		}

		[Fact]
		public void TheRivalsQueueBuildsWhereTheEvaluatorScoresAboveTheThresholdElseTheBestAndTheRivalPays()
		{
			StartedGame(1, 7);
			AiPlayer rival = manager.aiPlayers[0];
			Region region = rival.hq.region;
			var queue = rival.Get<ActorBuildingQueue>();
			Building factory = Resources.Load<Building>("Buildings/Factory");

			// Sites are tried nearest the region's centre first; those far from the target score
			// under the threshold and wait, so a site near the target is taken.
			int inside = region.tiles.OrderByDescending(t => Tile.DistanceSq(t, region.center)).First();
			var context = new PlacementContext { owner = rival, region = region, connectionsTarget = inside };
			double balance = BuildingTests.Balance(rival);
			Building built = null;
			queue.RequestBuilding(factory, context, args => built = args.building);
			queue.ForceRequests(System.TimeSpan.FromSeconds(30));
			Assert.NotNull(built);
			// Score 1 - distance / 64 reaches the threshold 0.9 within 6.4 tiles.
			Assert.True(Tile.Distance(built.tile, inside) <= 6.4f, "built " + Tile.Distance(built.tile, inside) + " tiles from the target");
			Assert.Equal(balance - built.paidToBuildAmount, BuildingTests.Balance(rival));

			// A target no site of the region comes near: the best-scoring site, nearest the target.
			int outside = Enumerable.Range(0, World.Size * World.Size).Where(t => !region.tiles.Contains(t))
				.OrderBy(t => Tile.DistanceSq(t, region.center)).First(t => region.tiles.Min(r => Tile.Distance(r, t)) > 8);
			Assert.True(queue.TryFindPlacement(factory, new PlacementContext { owner = rival, region = region, connectionsTarget = outside }, out Placement best));
			Assert.True(best.score < 0.9f);
			Assert.True(Tile.DistanceSq(best.tile, outside) < Tile.DistanceSq(region.center, outside));
		}

		[Fact]
		public void EachDayTheNextRivalTakesItsTurnInOrder()
		{
			ReadyGame(2);
			AiSchedulingStrategy strategy = manager.schedulingStrategy;
			AiSchedulingStrategyState state = strategy.CreateEmptyState();
			state.Initialize(manager.aiPlayers, strategy);
			var order = Enumerable.Range(0, 4).Select(day => strategy.TryGetActingPlayer(manager.aiPlayers, state, out AiPlayer ai) ? ai : null).ToList();
			Assert.Equal(new[] { manager.aiPlayers[0], manager.aiPlayers[1], manager.aiPlayers[0], manager.aiPlayers[1] }, order);
			Assert.False(strategy.TryGetActingPlayer(new ReadOnlyList<AiPlayer>(new System.Collections.Generic.List<AiPlayer>()), state, out _));
		}
	}
}
