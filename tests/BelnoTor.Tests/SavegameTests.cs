/*
 * Saves and loads running games and checks that nothing a player could see changes across a save,
 * using Snapshot as the measure. ReadyGame gives each test a world a few days old with a payment
 * made; Quicksave presses F5 and RunUntilWritten runs frames until the file appears. Tests then
 * load through a newly built scene or through F9, compare snapshots taken before and after, and
 * keep playing the loaded game to prove its state still works. Other tests cover a locked
 * quicksave, autosave timing, the pause menu, key bindings and files that are not valid savegames.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class SavegameTests
	{
		/// <summary>Runs frames until the file is written, at most a few seconds' worth.</summary>
		private static void RunUntilWritten(string path)
		{
			// At most 600 frames; on failure the scene's log, without lines starting with Log,
			// becomes the message, so warnings and errors explain the missing file.
			for (int frame = 0; frame < 600 && !File.Exists(path); frame++)
			{
				EngineLoop.RunFrame();
			}

			Assert.True(File.Exists(path), string.Join("\n", SceneLoading.gameScene.log.Where(l => !l.StartsWith("Log"))));
			// The save holds the input for a few frames after writing.
			EngineLoop.RunFrames(10);
		}

		internal static string Quicksave()
		{
			string path = SavegameStorage.GetSavegamePath("Quicksave");
			// Deleted first so that the file existing afterwards can only mean a new write.
			File.Delete(path);
			BuildingTests.PressKey(KeyCode.F5);
			RunUntilWritten(path);
			return path;
		}

		private static GameScene ReadyGame(int aiCount = 2)
		{
			// Two rivals by default; three days run and 1234 is paid to the state, so the balance
			// is no longer the starting one.
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: aiCount);
			Assert.True(scene.RunUntilWorldReady());
			scene.RunDays(3);
			MoneyManager money = ManagerBehaviour<MoneyManager>.instance;
			money.EasyMoneySend(Player.localPlayer.money, State.instance.money, 1234, money.buildingConstructionCategory);
			return scene;
		}

		/// <summary>What a player sees of the game: the summary, then each actor, region and settlement.</summary>
		private static string Snapshot(GameScene scene)
		{
			// Everything becomes one string, so any line differing after a load fails the equality
			// with the whole snapshot shown.
			var lines = new List<string> { scene.Summary(), "Road tiles " + ConnectivityNetworks.Road.realityLayer.GetAllTiles().Count() };
			PermitManager permits = ManagerBehaviour<PermitManager>.instance;
			foreach (IActor actor in ManagerBehaviour<ActorManager>.instance.actors)
			{
				lines.Add($"Actor {actor.id} {actor.GetType().Name} {actor.actorName} {actor.color} buildings {actor.buildings.count}"
					+ $" contracts {string.Join(",", actor.contracts?.activeContracts.Select(c => $"{c.issuer.actorName} {c} {c.target?.building.tile} {c.delivered}") ?? new string[0])}");
			}

			foreach (Region region in RegionManager.instance.regions)
			{
				lines.Add($"Region {region.regionName} {region.center} {region.tiles.Count()} {region.settlement?.settlementName} {permits.GetPermitOwner(region)?.actorName}"
					+ $" borders {string.Join(",", region.borders.Select(b => string.Join("-", b)))}"
					+ $" sites {string.Join(",", region.resourceSites.Select(s => $"{s.product.name} {s.center} {s.resourceAmount} {s.nodes.Count} {s.region == region} {s.nodes.All(n => n.resourceSite == s)}"))}"
					+ $" resources {string.Join(",", region.availableResources.Select(r => r.Key.name + " " + r.Value))}");
			}

			foreach (SettlementBase settlement in ManagerBehaviour<SettlementManager>.instance.settlements)
			{
				lines.Add($"Settlement {settlement.id} {settlement.settlementName} {settlement.population} {settlement.tier?.name} {settlement.region.regionName}"
					+ $" houses {(settlement as Settlement)?.buildings.houses.Count(h => !h.isDead)}/{(settlement as Settlement)?.buildings.houses.Count} offer {settlement.contracts?.currentContract}");
			}

			foreach (Building building in ManagerBehaviour<BuildingManager>.instance.buildingsList)
			{
				// A building without storage gives null products and an empty list.
				var products = building.storage?.WriteAvailableProducts(new List<ProductDefinition>()).Select(p => p.name + " " + building.storage.GetSlots(p));
				lines.Add($"Building {building.buildingName} {building.tile} {building.buildingOwner?.actorName} {building.region?.regionName} {building.recipeUser?.currentRecipe?.name} {string.Join(",", products ?? new string[0])}");
			}

			foreach (Loan loan in Player.localPlayer.loans.loans)
			{
				lines.Add($"Loan {loan.grantingActor?.actorName} {loan.title} {loan.amount} {loan.apr} {loan.remainingPayments} {loan.GetMonthlyPaymentAmount(Player.localPlayer)}");
			}

			AuctionsManager auctions = ManagerBehaviour<AuctionsManager>.instance;
			// The running auction is put before the queue and nulls dropped, so no auction running
			// adds no line.
			foreach (Auction auction in auctions.auctionQueue.Prepend(auctions.currentAuction).Where(a => a != null))
			{
				lines.Add($"Auction {auction} {auction.remainingDays} {auction.startBid} {auction.bidController?.name} {string.Join(",", auction.bids.Select(b => b.bidder.actorName + " " + b.amount))}");
			}

			foreach (AiPlayer ai in ManagerBehaviour<AiPlayerManager>.instance.aiPlayers)
			{
				lines.Add($"Ai {ai.actorName} {ai.personality?.name} regions {string.Join(",", ai.ownedRegions.Select(r => r.regionName))}");
			}

			return string.Join("\n", lines);
		}

		[Fact]
		public void ASavedGameLoadsBackAsItWasAndRunsOn()
		{
			// One rival, so aiPlayers[0] is always that rival.
			GameScene scene = ReadyGame(1);
			Building hq = BuildingTests.PlaceHeadquarters();
			BuildingTests.RunCommand("Gatherers");
			BuildingTests.Entry("Harvester").Invoke();
			// The harvester goes on a free tile in the headquarters' region.
			BuildingTests.ClickAt(BuildingTests.FreeTile(2, r => r == hq.region));
			scene.RunDays(10);
			// The rival wins a town's contract auction, which the player lets go, and delivers a part.
			AiPlayer rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			// Up to 100000 frames for the rival to win a contract; if none comes, indexing below
			// throws.
			for (int frame = 0; frame < 100000 && rival.contracts.activeContracts.Count == 0; frame++)
			{
				EngineLoop.RunFrame();
			}

			Contract contract = rival.contracts.activeContracts[0];
			int delivered = contract.delivered;
			// Integer half: an amount of 21 puts 10, and delivered rises by exactly 10.
			contract.target.storage.Put(contract.product, contract.amount / 2, rival);
			Assert.Equal(delivered + contract.amount / 2, contract.delivered);
			LoansAgent loans = Player.localPlayer.Get<LoansAgent>();
			// A loan so the snapshot's loan lines have something to compare.
			loans.AddLoan(State.instance, loans.starterLoan, 240000, 0.15f, 36);
			PermitManager permits = ManagerBehaviour<PermitManager>.instance;
			// The first region without a permit owner is auctioned, and frames run until two bids
			// are in.
			Region auctioned = RegionManager.instance.regions.First(r => permits.GetPermitOwner(r) == null);
			permits.AuctionPermit(Player.localPlayer, auctioned, permits.fullPermit);
			Auction auction = EconomyTests.RunUntilPermitAuction(auctioned);
			for (int frame = 0; frame < 10000 && auction.bids.count < 2; frame++)
			{
				EngineLoop.RunFrame();
			}

			Assert.Equal(2, auction.bids.count);
			// A laid-out town's next offer waits behind the permit auction.
			Settlement town = ManagerBehaviour<SettlementManager>.instance.settlements.OfType<Settlement>().First(s => s.buildings.houses.Count > 0 && !s.contracts.hasContract);
			Assert.True(town.contracts.OfferNewContract(OfferContractOptions.None));
			string path = Quicksave();
			// Taken after the save, so it describes the saved state.
			string before = Snapshot(scene);

			GameScene loaded = GameSceneFixture.BuildScene();
			loaded.LoadGame(path);
			// Loading goes through a newly built scene; its log, without Log lines, explains a
			// failure.
			Assert.True(loaded.RunUntilWorldReady(), string.Join("\n", loaded.log.Where(line => !line.StartsWith("Log"))));
			Assert.Equal(before, Snapshot(loaded));
			Assert.True(ManagerBehaviour<World>.instance.isLoadedFromSavegame);
			Assert.DoesNotContain(loaded.log, line => line.StartsWith("Error") || line.StartsWith("Exception") || line.StartsWith("Warning"));
			// A tree of the player's region still blocks its ground.
			BuildingTests.RunCommand("Gatherers");
			BuildingTests.Entry("Harvester").Invoke();
			BuildingTests.ClickAt(BuildingTests.FreeTile(2, r => r == Player.localPlayer.hq.region, t => World.ResourceNodes.resourceNodes[t] is ResourceNodeDemolishable, BlockReason.CantBuild & ~BlockReason.ResourceNode));
			Assert.Contains("THE GROUND IS BLOCKED", BuildingTests.Tooltip);

			// The town's offer is the one its auction waits with; the town, supplied, grows a day later.
			AuctionsManager auctions = ManagerBehaviour<AuctionsManager>.instance;
			// Found again by name, because the loaded game holds new objects.
			town = ManagerBehaviour<SettlementManager>.instance.settlements.OfType<Settlement>().Single(s => s.settlementName == town.settlementName);
			Contract offer = town.contracts.currentContract;
			// Single throws unless exactly one auction is queued.
			Assert.Same(offer, ((ContractAuctionReward) auctions.auctionQueue.Single().reward).contract);
			int population = town.population;
			foreach (Shop shop in town.buildings.shops)
			{
				// Thirty of each shop's first sold product supply the town.
				shop.storage.Put(shop.sold[0], 30, Player.localPlayer);
			}

			GameDate date = ManagerBehaviour<TimeManager>.instance.today;
			loaded.RunDays(2);
			Assert.Equal(date.AddDays(2), ManagerBehaviour<TimeManager>.instance.today);
			Assert.True(town.growth.IsGrowing(), "growing");
			Assert.True(town.population > population, $"{population} -> {town.population}");

			// The rest of the rival's contract, delivered to the loaded depot, completes it.
			rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			contract = rival.contracts.activeContracts[0];
			// The remainder is amount minus delivered, which completes the contract and removes it
			// from the active ones.
			contract.target.storage.Put(contract.product, contract.amount - contract.delivered, rival);
			Assert.True(contract.completed);
			Assert.DoesNotContain(contract, rival.contracts.activeContracts);

			// Kept before the loop, because currentAuction ends up null.
			auction = auctions.currentAuction;
			while (auctions.currentAuction != null || auctions.auctionQueue.Count > 0)
			{
				loaded.RunDays(1);
			}

			// The reward's only region must belong to the highest bidder.
			Region region = ((AssetsAuctionReward) auction.reward).regions.Single();
			Assert.Same(auction.highestBid.bidder, ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region));
			// Won, or lapsed without a bid (a rival bids only for a contract worth it) and dropped at the day's end.
			loaded.RunDays(1);
			// A day later the town no longer holds the offer that waited.
			Assert.NotSame(offer, town.contracts.currentContract);
			Assert.DoesNotContain(loaded.log, line => line.StartsWith("Exception"));
		}
	
		[Fact]
		public void QuickloadStartsTheQuicksaveAgainThroughTheMainMenuAndALockedQuicksaveIsRefused()
		{
			GameScene scene = ReadyGame();
			string path = SavegameStorage.GetSavegamePath("Quicksave");
			File.Delete(path);
			// While locked, F5 and 120 frames write nothing and log a warning mentioning locked;
			// it is unlocked before the real quicksave.
			ManagerBehaviour<QuicksaveManager>.instance.Lock();
			BuildingTests.PressKey(KeyCode.F5);
			EngineLoop.RunFrames(120);
			Assert.False(File.Exists(path));
			Assert.Contains(scene.log, line => line.StartsWith("Warning") && line.Contains("locked"));
			ManagerBehaviour<QuicksaveManager>.instance.Unlock();

			Quicksave();
			string saved = Snapshot(scene);
			scene.RunDays(2);
			// F9 builds a new scene from the quicksave, which must match the snapshot taken before
			// the two extra days; only one World remains.
			BuildingTests.PressKey(KeyCode.F9);
			GameScene loaded = SceneLoading.gameScene;
			Assert.NotSame(scene, loaded);
			Assert.True(loaded.RunUntilWorldReady());
			Assert.Equal(saved, Snapshot(loaded));
			Assert.Single(Object.FindObjectsOfType<World>());
			// Leaving the game disabled its objects before destroying any.
			Assert.DoesNotContain(scene.log, line => line.StartsWith("Exception"));
		}

		[Fact]
		public void AutosaveWritesAFileAtItsInterval()
		{
			ReadyGame();
			float interval = GameOptions.autosaveInterval;
			// Set so the next autosave is due two seconds after the time already passed; the
			// finally block restores the interval.
			GameOptions.autosaveInterval = ManagerBehaviour<AutosaveManager>.instance.timePassedSinceLastAutosave + 2f;
			try
			{
				foreach (string file in Directory.GetFiles(SavegameStorage.folder, "Autosave*"))
				{
					File.Delete(file);
				}

				EngineLoop.RunFrames(60);
				Assert.Empty(Directory.GetFiles(SavegameStorage.folder, "Autosave*"));
				RunUntilWritten(SavegameStorage.GetSavegamePath("Autosave 2"));
			}
			finally
			{
				GameOptions.autosaveInterval = interval;
			}
		}

		[Fact]
		public void EscapeOpensThePauseMenuWhichPausesAndItsExitGoesBackToTheMainMenu()
		{
			ReadyGame();
			GameDate date = ManagerBehaviour<TimeManager>.instance.today;
			// The construction bar's menu, open at a new game's start, takes Escape first.
			BuildingTests.PressKey(KeyCode.Escape);
			Assert.False(PauseMenuHelper.instance.gameObject.activeSelf);
			BuildingTests.PressKey(KeyCode.Escape);
			Assert.True(PauseMenuHelper.instance.gameObject.activeSelf);
			// While paused the time scale is 0, and 600 frames leave the date unchanged.
			Assert.Equal(0f, Time.timeScale);
			EngineLoop.RunFrames(600);
			Assert.Equal(date, ManagerBehaviour<TimeManager>.instance.today);

			// A third Escape closes the menu and time runs again.
			BuildingTests.PressKey(KeyCode.Escape);
			Assert.False(PauseMenuHelper.instance.gameObject.activeSelf);
			Assert.NotEqual(0f, Time.timeScale);

			BuildingTests.PressKey(KeyCode.Escape);
			Assert.True(PauseMenuHelper.instance.gameObject.activeSelf);
			// The exit button reaches the main menu in one frame, with no World left and time no
			// longer stopped.
			PauseMenuHelper.instance.transform.Find("ExitToMainMenu").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			EngineLoop.RunFrame();
			Assert.Equal("MainMenu", SceneLoading.activeScene);
			Assert.False(ManagerBehaviour<World>.instance);
			Assert.True(CachedManagerBehaviour<MainMenu>.instance);
			Assert.NotEqual(0f, Time.timeScale);
		}

		[Fact]
		public void AChangedKeyBindingIsSavedAloneAndAppliedAtTheNextStart()
		{
			var serializer = new InputSerializer();
			serializer.Initialize();
			// Read by reflection from the private field; earlier contents are kept, or null when
			// there was no file, to be put back.
			string file = (string)typeof(InputSerializer).GetField("keybindingsFilePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(serializer);
			string earlier = File.Exists(file) ? File.ReadAllText(file) : null;
			ReadyGame();
			Quicksave();
			InputButton quickload = ManagerBehaviour<QuicksaveManager>.instance.quickLoadButton;
			InputButton logistics = BuildingTests.Bar.commands.First(c => c.command.commandName == "Logistics").command.hotkeyButton;
			GameScene scene;
			// Every test run of the machine reads this file at its starts: the bindings changed are ones
			// that no other test presses, and the file is put back once the next start has read it.
			try
			{
				// Quickload moves to F10 and Logistics to Alpha7; the file must then hold only
				// these two bindings, in this order.
				ManagerBehaviour<InputManager>.instance.SetKeys(quickload, new[] { new Key { keyCode = KeyCode.F10 } });
				ManagerBehaviour<InputManager>.instance.SetKeys(logistics, new[] { new Key { keyCode = KeyCode.Alpha7 } });
				Newtonsoft.Json.Linq.JObject saved = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
				Assert.Equal(new[] { "Quickload", "Logistics" }, saved.Properties().Select(p => p.Name));
				// Started inside the try so its start reads the changed file before the finally
				// block restores it.
				scene = GameSceneFixture.NewGame(7, 64);
			}
			finally
			{
				if (earlier != null)
				{
					File.WriteAllText(file, earlier);
				}
				else
				{
					File.Delete(file);
				}
			}

			Assert.True(scene.RunUntilWorldReady());
			BuildingTests.PlaceHeadquarters();
			// The tooltip shows the new key, and Alpha7 opens the Logistics group.
			Assert.Equal("Logistics (Alpha7)", BuildingTests.Bar.commands.First(c => c.command.commandName == "Logistics").tooltip);
			BuildingTests.PressKey(KeyCode.Alpha7);
			Assert.Equal("Logistics", BuildingTests.Bar.menu.groups.First().name);
			// F9 no longer quickloads, so the scene stays; F10 loads the quicksave made above.
			BuildingTests.PressKey(KeyCode.F9);
			Assert.Same(scene, SceneLoading.gameScene);
			BuildingTests.PressKey(KeyCode.F10);
			Assert.NotSame(scene, SceneLoading.gameScene);
		}

		[Fact]
		public void AFileThatIsNoSavegameOrOfAnUnknownVersionIsReported()
		{
			ReadyGame();
			string path = Quicksave();
			string unknownVersion = System.IO.Path.Combine(SavegameStorage.folder, "Unknown.sav");
			// The quicksave's version 0 is rewritten as 99, and a plain text file is added.
			File.WriteAllText(unknownVersion, File.ReadAllText(path).Replace("\"version\":0", "\"version\":99"));
			string noSavegame = System.IO.Path.Combine(SavegameStorage.folder, "Notes.sav");
			File.WriteAllText(noSavegame, "Shopping list: planks, fish");

			foreach (string file in new[] { noSavegame, unknownVersion })
			{
				GameScene scene = GameSceneFixture.BuildScene();
				scene.LoadGame(file);
				Assert.False(scene.RunUntilWorldReady());
				// The plain file must be reported as not a savegame, the edited one by its version
				// 99.
				Assert.Contains(file.EndsWith("Notes.sav") ? "not a savegame" : "version 99", ManagerBehaviour<World>.instance.generationResult.message);
			}
		}
	}
}
