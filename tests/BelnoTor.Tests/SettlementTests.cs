using System.Collections.Generic;
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class SettlementTests
	{
		private static Fixture NewGame(int aiCount = 2, int seed = 7)
		{
			GameScene scene = GameSceneFixture.NewGame(seed, 64, aiCount: aiCount);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			// The towns' initial buildings are placed one at a time, over frames.
			while (ManagerBehaviour<SettlementManager>.instance.settlements.Any(s => s.buildingQueue.pendingRequestCount > 0))
			{
				EngineLoop.RunFrame();
			}
			scene.RunDays(1);
			return new Fixture(scene);
		}

		private class Fixture
		{
			public readonly GameScene scene;
			public readonly Settlement[] towns;

			public Fixture(GameScene scene)
			{
				this.scene = scene;
				towns = ManagerBehaviour<SettlementManager>.instance.settlements.Cast<Settlement>().ToArray();
				Assert.True(towns.Length >= 2);
			}

			/// <summary>Sells fish to the town's market each day, as the player's trucks would.</summary>
			public void RunDaysSupplying(Settlement town, int days, int fishPerDay)
			{
				ProductDefinition fish = Resources.Load<ProductDefinition>("Products/Fish");
				for (int day = 0; day < days; day++)
				{
					foreach (Shop shop in town.buildings.shops)
					{
						shop.storage.Put(fish, fishPerDay, Player.localPlayer);
					}
					scene.RunDays(1);
				}
			}
		}

		private static int LivingHouses(Settlement town)
		{
			return town.buildings.houses.Count(house => !house.isDead);
		}

		[Fact]
		public void AtWorldGenerationEachSettlementLaysOutItsTownCentreStreetsAndHouses()
		{
			// Seed 14: Hollowmead's first sites had room for fewer houses than it needs, or too little
			// free ground within its urban area, or were crossed by the state's roads. Seed 34: Thornbury's
			// first sites had that room only before its town centre stood on them. Seed 51: Millbrook's
			// blocks hold its 3 houses on one site alone, and blocks across the map's east edge looked like room.
			foreach (int seed in new[] { 14, 34, 51 })
			{
				Fixture game = NewGame(seed: seed);

				foreach (Settlement town in game.towns)
				{
					Assert.NotNull(town.region.regionalBuilding.GetComponent<TownCenter>());
					Assert.True(town.buildings.contractTarget);
					Assert.NotEmpty(town.buildings.shops);
					Assert.True(town.buildings.houses.Sum(house => house.capacity) >= town.population, town.settlementName);
					foreach (ResidentialBuilding house in town.buildings.houses)
					{
						Assert.True(town.IsWithinUrbanArea(house.building.tile));
						var ring = new System.Collections.Generic.List<int>();
						house.building.topology.GetPathAroundBuilding(house.building.tile, house.building.rotation, ring, PathHelper.MakePathOptions.INCLUDE_CORNERS);
						Assert.Contains(ring, tile => ConnectivityNetworks.Road.At(tile));
					}
				}

				// Supplied, each town keeps its population: its houses hold it.
				foreach (Settlement town in game.towns)
				{
					int population = town.population;
					game.RunDaysSupplying(town, 1, 30);
					Assert.True(town.population >= population, town.settlementName);
				}

				// Seed 34: Hollowmead's blocks held its first houses but none more for its population limit.
				if (seed == 34)
				{
					Settlement town = game.towns.Single(candidate => candidate.settlementName == "Hollowmead");
					int houses = LivingHouses(town);
					game.RunDaysSupplying(town, 4, 30);
					Assert.True(LivingHouses(town) > houses, town.settlementName);
				}
			}
		}

		[Fact]
		public void ASuppliedSettlementGrowsAndBuildsHousesAndAnUnsuppliedOneDoesNot()
		{
			Fixture game = NewGame();
			Settlement supplied = game.towns[0], unsupplied = game.towns[1];
			int suppliedPopulation = supplied.population, suppliedHouses = supplied.buildings.houses.Count;
			int unsuppliedPopulation = unsupplied.population;

			game.RunDaysSupplying(supplied, 8, 30);

			Assert.True(supplied.population > suppliedPopulation);
			Assert.True(supplied.buildings.houses.Count > suppliedHouses);
			Assert.True(supplied.growth.IsGrowing());
			Assert.True(unsupplied.population <= unsuppliedPopulation);
			Assert.False(unsupplied.growth.IsGrowing());
		}

		[Fact]
		public void AnUnsuppliedSettlementLosesHousesAndAtLastDies()
		{
			Fixture game = NewGame();
			Settlement town = game.towns[0];
			SettlementNeeds needs = town.GetComponent<SettlementNeeds>();
			// A new game's towns decline slowly (a house each 180 unsupplied days); this town declines sooner, timed by its own setting.
			needs.daysUnsuppliedBeforeDecline = 10;
			int houses = LivingHouses(town);
			while (LivingHouses(town) == houses)
			{
				game.scene.RunDays(1);
			}

			houses = LivingHouses(town);
			game.scene.RunDays(needs.daysUnsuppliedBeforeDecline - 1);
			Assert.Equal(houses, LivingHouses(town));
			game.scene.RunDays(1);
			Assert.Equal(houses - 1, LivingHouses(town));
			Assert.False(town.isDead);
			// A dead house that is demolished, as a house built over it demolishes it, takes no more people with it.
			int population = town.population;
			Demolish.All(new List<IDemolishable> { town.buildings.houses.First(house => house.isDead).building }, town);
			Assert.Equal(population, town.population);

			game.scene.RunDays(needs.daysUnsuppliedBeforeDecline * (houses + 1));
			Assert.Equal(0, town.population);
			Assert.True(town.isDead);
			Assert.Equal("Ruins", town.region.regionalBuilding.prefab.buildingName);
		}

		internal static SettlementContractsUIView ContractsTab(Settlement town)
		{
			return Tab<SettlementContractsUIView>(town);
		}

		/// <summary>The town hall's panel, opened by a click on it, at its contracts (or advancement) tab, opened by a click on its row.</summary>
		private static T Tab<T>(Settlement town, bool advancement = false) where T : Component
		{
			Building hall = town.region.regionalBuilding;
			hall.FakeClick();
			EngineLoop.RunFrame();
			BuildingPanelViewModel panel = hall.GetComponent<OpenContextBasedUIOnClick>().alreadyExistingUI.GetComponent<BuildingPanelViewModel>();
			BuildingPanelModule tab = advancement ? hall.GetComponent<TownCenter>().advancementModule : hall.GetComponent<TownCenter>().contractsModule;
			Assert.Contains(tab, panel.modules);
			EconomyTests.ClickRow(panel, "Tabs", panel.modules.IndexOf(tab), "Open");
			return panel.GetComponentInChildren<T>();
		}

		[Fact]
		public void TheLocalPlayerAcceptsAContractInTheTownCentrePanelAndDeliveringItPays()
		{
			Fixture game = NewGame();
			Settlement town = game.towns[0];
			Assert.True(town.contracts.hasContract);
			var contract = (DeliveryContract) town.contracts.currentContract;
			SettlementContractsUIView tab = ContractsTab(town);
			Assert.Equal(town, tab.settlement);
			Assert.Equal(contract.price * contract.amount, tab.rewardUIView.money);

			BuildingTests.ClickButton(tab, "Accept");
			IContractsAgent agent = Player.localPlayer.contracts;
			Assert.Contains(contract, agent.activeContracts);
			Assert.False(town.contracts.hasContract);
			// Its auction ends with it, with no winner.
			Assert.Null(ManagerBehaviour<AuctionsManager>.instance.currentAuction);
			double balance = ManagerBehaviour<MoneyManager>.instance.GetBalance(Player.localPlayer.money);
			int completed = 0;
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<ContractCompletedEvent>(this, e => completed++);

			town.buildings.contractTarget.storage.Put(contract.product, contract.amount - 1, Player.localPlayer);
			game.scene.RunDays(1);
			Assert.True(contract.active);
			Assert.Contains(contract, agent.activeContracts);
			town.buildings.contractTarget.storage.Put(contract.product, 5, Player.localPlayer);

			Assert.True(contract.completed);
			Assert.Equal(1, completed);
			Assert.DoesNotContain(contract, agent.activeContracts);
			Assert.Equal(balance + contract.price * contract.amount, ManagerBehaviour<MoneyManager>.instance.GetBalance(Player.localPlayer.money), 0);
			Assert.Equal(4, town.buildings.contractTarget.storage.Count(contract.product));
		}

		[Fact]
		public void RejectingAnOfferInThePanelEndsItAndItsAuctionAndAnOfferNobodyTakesLapsesAtItsDueDate()
		{
			Fixture game = NewGame();
			Settlement town = game.towns[0];
			// This town's offers fall due sooner than a new game's (90 to 180 days), timed by its own generator.
			town.GetComponent<SettlementContractManager>().contractGenerator.durationRange = new RangedInt(3, 3);
			Contract offer = town.contracts.currentContract;
			AuctionsManager auctions = ManagerBehaviour<AuctionsManager>.instance;
			Assert.Same(offer, ((ContractAuctionReward) auctions.currentAuction.reward).contract);
			// An offer made while that auction runs (as a campaign step makes one) waits in the queue;
			// rejected in its panel, its auction leaves the queue.
			Settlement other = game.towns.First(t => t != town && t.contracts.OfferNewContract(OfferContractOptions.IgnoreMinPlayerCountWithUnlock));
			Contract waiting = other.contracts.currentContract;
			BuildingTests.ClickButton(ContractsTab(other), "Reject");
			Assert.DoesNotContain(auctions.auctionQueue, a => (a.reward as ContractAuctionReward)?.contract == waiting);

			SettlementContractsUIView tab = ContractsTab(town);
			Assert.Equal(((DeliveryContract) offer).price * offer.amount, tab.rewardUIView.money);
			BuildingTests.ClickButton(tab, "Reject");
			Assert.True(offer.deprecated);
			Assert.False(town.contracts.hasContract);
			Assert.Null(auctions.currentAuction);

			game.scene.RunDays(1);
			var next = (DeliveryContract) town.contracts.currentContract;
			Assert.NotSame(offer, next);
			// The tab, opened again, shows the new offer.
			Assert.Equal(next.price * next.amount, ContractsTab(town).rewardUIView.money);
			Auction auction = auctions.currentAuction;
			game.scene.RunDays(next.remainingDays + 1);
			Assert.True(next.deprecated);
			Assert.NotSame(auction, auctions.currentAuction);
			foreach (IActor player in ManagerBehaviour<ActorManager>.instance.actors.Where(actor => actor is Player))
			{
				Assert.DoesNotContain(next, player.contracts.activeContracts);
			}
		}

		/// <summary>
		/// The HQ region's town, supplied up to its population limit, starts advancing with the local
		/// player (the region's permit holder) as its sponsor.
		/// </summary>
		private static Settlement AdvancingTown(Fixture game)
		{
			Building hq = BuildingTests.PlaceHeadquarters();
			Settlement town = game.towns.First(t => t.region == hq.region);
			while (!town.growth.populationLimitReached)
			{
				game.RunDaysSupplying(town, 1, 30);
			}
			// A town does not start advancing while it offers a contract.
			BuildingTests.ClickButton(ContractsTab(town), "Reject");
			game.RunDaysSupplying(town, 1, 30);
			Assert.True(town.advancement.isAdvancing);
			return town;
		}

		[Fact]
		public void ASuppliedTownAtItsPopulationLimitAdvancesToItsNextTierOnceItsSponsorDeliversItsContractsAndPicksAShop()
		{
			// On seed 1 without rivals, none has its headquarters in the region with fish.
			Fixture game = NewGame(0, 1);
			Settlement town = AdvancingTown(game);
			SettlementTier tier = town.tier;
			int advanced = 0;
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<SettlementAdvancementCompletedEvent>(this, e => advanced += e.settlementAdvancement.settlement == town ? 1 : 0);

			AdvancementContract contract = Assert.Single(town.advancement.contracts);
			Assert.Contains(contract, Player.localPlayer.contracts.activeContracts);
			ProductDefinition fish = Resources.Load<ProductDefinition>("Products/Fish");
			Assert.Same(fish, contract.product);
			// Its hall's advancement tab shows the sponsor the product sought.
			SettlementUiViewModel tab = Tab<SettlementUiViewModel>(town, true);
			Assert.Equal(new[] { fish }, tab.seekedProduct);
			Assert.Contains(tab.shops, shop => shop.buildingName == "Market");

			// The sponsor fishes for it: wins the permit of a region with fish, researches fish, builds a fish
			// harvester by the water and sends its fish by road to the town's trade depot.
			Region sea = RegionManager.instance.regions.First(r => r.IsResourceAvailable(fish));
			EconomyTests.WinPermitAuction(sea);
			ProductionTests.Research("Fish");
			BuildingTests.RunCommand("Gatherers");
			BuildingConstructionBarMenuEntryViewModel entry = BuildingTests.Entry("Fish harvester");
			entry.Invoke();
			// By the water, with room for the harvester and its entrance (two tiles south).
			int site = BuildingTests.FreeTile(1, r => r == sea, t => ResourceNode.All.Any(t, entry.building.harvester.radius, node => node.resourceProduct == fish) && !World.Block.IsBlocked(t - 2 * World.Size, BlockReason.CantBuildNetwork));
			BuildingTests.ClickAt(site);
			Building harvester = ManagerBehaviour<BuildingManager>.instance.GetBuilding(site);
			game.scene.RunDays(1);
			Building depot = town.buildings.contractTarget.building;
			ProductionTests.ClickStorageRow(harvester, fish, "SendTo");
			BuildingTests.ClickAt(depot.tile);
			// The state's roads join the depot; a road joins the harvester to the nearest of them.
			int entrance = harvester.topology.GetAnyConnectionTile("Road", true);
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			NetworksTests.Drag(entrance, NetworksTests.Roads.GetAllTiles().Where(tile => NetworksTests.Roads.GetOwner(tile) == State.instance).OrderBy(tile => Tile.DistanceSq(tile, entrance)).First());
			TimeManager time = ManagerBehaviour<TimeManager>.instance;
			GameDate from = time.today;
			for (int day = 0; day < 60 && !contract.completed; day++)
			{
				game.scene.RunDays(1);
			}
			Assert.True(contract.completed);
			double payout = ManagerBehaviour<GlobalMarket>.instance.GetFinalPrice(fish, Player.localPlayer) * (1 + town.advancement.payoutPriceMarkup) * contract.amount;
			Assert.Equal(payout, Player.localPlayer.money.GetIncome(from, time.today, ManagerBehaviour<MoneyManager>.instance.contracts), 0);
			Assert.Same(tier, town.tier);

			// The sponsor picks the next tier's shop (no panel of the game offers the choice).
			Shop shop = Assert.Single(town.advancement.possibleShops);
			town.advancement.SelectShop(shop);
			Assert.Same(tier.nextTier, town.tier);
			Assert.Equal(1, advanced);
			Assert.Contains(Player.localPlayer.worldEvents.activeEvents, e => e.data == town.advancement.completedWorldEvent && e.region == town.region);
			Assert.False(town.advancement.isAdvancing);
			Assert.DoesNotContain(town.region.regionalBuilding.GetComponent<TownCenter>().advancementModule, tab.buildingPanel.modules);
			Assert.True(town.buildingQueue.HasRequestForBuilding(shop.building));
		}

		[Fact]
		public void AnAdvancementInProgressIsCancelledWhenItsTownDiesAndItsContractsLeaveTheSponsor()
		{
			Fixture game = NewGame();
			Settlement town = AdvancingTown(game);
			AdvancementContract contract = Assert.Single(town.advancement.contracts);
			// An advancing town doesn't grow; unsupplied, once its shops run dry it declines, this one
			// by a house a day.
			town.GetComponent<SettlementNeeds>().daysUnsuppliedBeforeDecline = 1;
			for (int day = 0; day < 30 && !town.isDead; day++)
			{
				game.scene.RunDays(1);
			}
			Assert.True(town.isDead);

			Assert.False(town.advancement.isAdvancing);
			Assert.Empty(town.advancement.contracts);
			Assert.True(contract.deprecated);
			game.scene.RunDays(1);
			Assert.DoesNotContain(contract, Player.localPlayer.contracts.activeContracts);
		}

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

			// Once the headquarters stand the bar is gone, and the entry of the H menu (open since the start) refuses a second one.
			Assert.False(bar.gameObject.activeSelf);
			BuildingTests.Entry("Headquarters").Invoke();
			BuildingTests.ClickAt(BuildingTests.FreeTile(2, tileTest: t => Tile.DistanceSq(t, tile) > 100));
			Assert.Same(hq, Assert.Single(Player.localPlayer.buildings.Where(b => b.GetComponent<Headquarters>())));
			Assert.Contains("YOUR HEADQUARTERS STAND ALREADY", BuildingTests.Tooltip);
		}

		[Fact]
		public void InTheAssistantsCampaignTheHeadquartersGoIntoARegionWithAResourceEvenOnAWorldWithoutFish()
		{
			GameScene scene = GameSceneFixture.BuildScene();
			WorldParameters world = scene.CreateWorldParameters(21, 64, 0);
			Assert.True(CampaignUi.StageCampaign(world, "Assistant"));
			scene.StartNewGame(world, GameScene.LoadDifficulty("Normal"));
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			Assert.DoesNotContain(RegionManager.instance.regions, region => region.IsResourceAvailable(Resources.Load<ProductDefinition>("Products/Fish")));

			// With the assistant the bar's headquarters area stays hidden: the player picks them from the open menu.
			Assert.Null(Object.FindObjectOfType<HQConstructionBarUIViewModel>());
			BuildingTests.Entry("Headquarters").Invoke();
			int tile = BuildingTests.FreeTile(2, region => region.IsAnyResourceAvailable());
			BuildingTests.ClickAt(tile);
			Assert.Equal(tile, Player.localPlayer.hq.tile);
		}

		[Fact]
		public void RelocatingTheHeadquartersPlacesItElsewhereAndCancellingBuildsItAgainWhereItStood()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			HQConstructionBarUIViewModel bar = Object.FindObjectOfType<HQConstructionBarUIViewModel>();
			Building old = BuildingTests.PlaceHeadquarters();
			int oldTile = old.tile;

			BuildingTests.ClickButton(BuildingTests.Bar, "RelocateHeadquarters");
			Assert.False(old);
			Assert.Null(Player.localPlayer.hq);
			Assert.True(bar.menuEntryActive);
			EditMode.StopEditModes();
			EngineLoop.RunFrame();
			Assert.Equal(oldTile, Player.localPlayer.hq.tile);

			BuildingTests.ClickButton(BuildingTests.Bar, "RelocateHeadquarters");
			int tile = BuildingTests.FreeTile(2, tileTest: t => Tile.DistanceSq(t, oldTile) > 100);
			BuildingTests.ClickAt(tile);
			EngineLoop.RunFrame();
			Assert.Equal(tile, Player.localPlayer.hq.tile);
			Assert.Same(Player.localPlayer, Player.localPlayer.hq.buildingOwner);
			Assert.Null(ManagerBehaviour<BuildingManager>.instance.GetBuilding(oldTile));
		}

		[Fact]
		public void ChangingTheHeadquartersAppearanceMovesItsPriceModifiersOnThePlayer()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			Headquarters hq = BuildingTests.PlaceHeadquarters().GetComponent<Headquarters>();
			HeadquartersVisualsConfig office = Resources.Load<HeadquartersVisualsConfig>("Settlements/HeadquartersVisualsTier1");
			ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood");
			double balance = BuildingTests.Balance(Player.localPlayer);

			// Nothing of the game's offers the choice: SetVisuals is called as a panel would.
			Assert.True(hq.SetVisuals(office));
			Assert.Equal(1.1f, Player.localPlayer.modifiers.GetProductPriceModifier(wood, null), 3);
			Assert.Equal(balance - office.cost, BuildingTests.Balance(Player.localPlayer), 0);
			Assert.True(hq.SetVisuals(hq.GetDefaultVisuals()));
			Assert.Equal(1f, Player.localPlayer.modifiers.GetProductPriceModifier(wood, null), 3);
		}
	}
}
