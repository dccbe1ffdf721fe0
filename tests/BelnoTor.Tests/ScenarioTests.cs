/*
 * Drives the host's game scene through scenarios and the end of the game. It presses the buttons
 * and keys a player would, runs engine frames or game days in between, and then checks the
 * scenario and end-game managers and the panels they show. The helpers start a game in one of
 * three ways: a generated new game with AI players, the "Lumberjack" scenario with an optional
 * change to its definition, or a plain career game through the new game screen. Every start runs
 * until the world is ready, so a test can place buildings right away. Managers are read through
 * their static instances, so each check sees whichever game was started last.
 */
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>Scenarios and the end of the game from the host's scene, then the rules they rest on.</summary>
	[Collection("Engine")]
	public class ScenarioTests
	{
		/// <summary>
		/// Starts a new game with the same 7 and 64 the other starts use and with aiCount AI
		/// players. It asserts that world generation finished and reports the generation message if
		/// it did not.
		/// </summary>
		private static GameScene ReadyGame(int aiCount = 1)
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, null, aiCount);
			// The generation result may be null, and the ?. then gives a null failure message
			// instead of throwing.
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		private static void Click(Component parent, string button)
		{
			// Invokes the named child's Button.onClick directly, with no pointer input, and then
			// runs one frame so that anything handled on the next update has happened. If no child
			// has that name, Find returns null and the chained call throws.
			parent.transform.Find(button).GetComponent<Button>().onClick.Invoke();
			EngineLoop.RunFrame();
		}

		/// <summary>
		/// This is an expression-bodied property, so it reads the instance on every use and still
		/// points at the live manager after a quickload replaces the scene.
		/// </summary>
		private static ScenarioManager scenarios => ManagerBehaviour<ScenarioManager>.instance;

		/// <summary>The main menu's screen that the game modes screen's button of that name opens.</summary>
		private static GameObject OpenMenuScreen(string button)
		{
			MainMenu menu = CachedManagerBehaviour<MainMenu>.instance;
			// Clicks the button on the game modes view. Single on the next line then requires that
			// exactly one view is active afterwards, so it throws if the click opened nothing or
			// left two views showing.
			Click(menu.views.First(view => view.id == MainMenu.ViewId.GAME_MODES).root.transform, button);
			return menu.views.Single(view => view.root.activeSelf).root;
		}

		/// <summary>The scenario started as the host's --scenario option starts it, run until the world is ready.</summary>
		private static GameScene StartScenario(System.Action<ScenarioDefinition> change = null, string mods = null)
		{
			// Starts the engine on the given mods folder, or on the shared empty one.
			GameSceneFixture.StartEngine(mods ?? NoMods());
			// The change is applied to the loaded asset after the engine starts and before
			// StartScenario reads it, so a test can alter limits or objectives of the definition
			// that is actually played.
			change?.Invoke(GameData.instance.GetAsset<ScenarioDefinition>("Lumberjack"));
			GameScene scene = ScenarioUi.StartScenario("Lumberjack", out string error);
			// StartScenario returns null and fills error when it refuses the scenario, so the
			// message becomes the assertion's text.
			Assert.True(scene != null, error);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		private static string NoMods()
		{
			// This is one fixed folder under the temp path. CreateDirectory leaves an existing
			// folder as it is, so every test that uses it shares the same folder.
			string noMods = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belnotor-no-mods");
			System.IO.Directory.CreateDirectory(noMods);
			return noMods;
		}

		[Fact]
		public void AScenarioRefusesWhatItForbidsTracksItsObjectivesDailyAndEndsInSuccessWithItsScore()
		{
			GameScene scene = StartScenario();
			Assert.True(scenarios.isScenarioActive, "active");
			Assert.Equal(2, scenarios.ObjectivesCount);
			Building hq = BuildingTests.PlaceHeadquarters();
			BuildingTests.RunCommand("Logistics");
			// The scenario forbids the Warehouse, so it must be missing from every group of the
			// Logistics menu, not only hidden.
			Assert.DoesNotContain(BuildingTests.Bar.menu.groups.SelectMany(g => g.entries).OfType<BuildingConstructionBarMenuEntryViewModel>(), e => e.building.name == "Warehouse");
			// Demolishing is refused in two ways: the bar's Demolish command is disabled, and its
			// X hotkey does not turn demolish mode on.
			Assert.False(BuildingTests.Bar.commands.First(c => c.command.commandName == "Demolish").isEnabled);
			BuildingTests.PressKey(KeyCode.X);
			Assert.False(DemolishBuildMode.instance.enabled);

			// Objectives are checked as days pass. One day is enough for objective 1, while
			// objective 0 still needs production.
			scene.RunDays(1);
			Assert.True(scenarios.IsCompleted(1), scenarios.GetObjectiveStatus(1));
			Assert.False(scenarios.IsCompleted(0));
			// A quicksave and quickload keep the objective completed.
			SavegameTests.Quicksave();
			// F9 loads the quicksave into a new scene, so both the scene and the headquarters are
			// read again below and not reused.
			BuildingTests.PressKey(KeyCode.F9);
			scene = SceneLoading.gameScene;
			Assert.True(scene.RunUntilWorldReady());
			Assert.True(scenarios.IsCompleted(1), scenarios.GetObjectiveStatus(1));
			hq = Player.localPlayer.hq;
			ProductionTests.Research("Wood");
			BuildingTests.RunCommand("Gatherers");
			BuildingTests.Entry("Harvester").Invoke();
			// Looks for a one-tile spot in the headquarters' region, next to trees, where the tile
			// at t - 2 * World.Size is not blocked for network building.
			BuildingTests.ClickAt(BuildingTests.FreeTile(1, r => r == hq.region, t => ProductionTests.ByTrees(t) && !World.Block.IsBlocked(t - 2 * World.Size, BlockReason.CantBuildNetwork)));
			Assert.False(scenarios.IsCompleted(0));
			// Runs at most 60 days and stops on the day the scenario completes, so a quick
			// completion does not run the remaining days.
			for (int day = 0; day < 60 && !scenarios.hasScenarioCompleted; day++)
			{
				scene.RunDays(1);
			}

			Assert.True(scenarios.hasScenarioCompleted);
			ScenarioEndPanel.ScenarioEndUIViewModel end = Object.FindObjectOfType<ScenarioEndPanel.ScenarioEndUIViewModel>();
			Assert.True(end.completedScenario, "end");
			// There is one category per objective. The score check that follows subtracts each
			// completion's day count from 1500 + 720; for example, completions on day 1 and day 40
			// give 2220 - 41 = 2179.
			Assert.Equal(2, end.objectiveCategories.Count);
			// Each objective's score and its time limit's days left when it was completed.
			Assert.Equal(1500 + 720 - scenarios.GetCompletionTime(0).CountDays() - scenarios.GetCompletionTime(1).CountDays(), end.score);
		}

		[Fact]
		public void AScenarioFailsWhenItsTimeRunsOut()
		{
			// The scenario's time limits (its data) shortened to a month, so the test runs a month, not a year.
			GameScene scene = StartScenario(scenario => scenario.scenarioData.constraintsData = new IScenarioConstraintData[]
			{
				new ScenarioConstraintTimeData { limit = new GamePeriod { months = 1 } },
				new ScenarioConstraintTimeData { limit = new GamePeriod { months = 1 } }
			});
			// After 29 days the shortened one-month limits have not yet run out; the two further
			// days carry the date past them.
			scene.RunDays(29);
			Assert.False(scenarios.hasScenarioFailed);
			scene.RunDays(2);
			Assert.True(scenarios.hasScenarioFailed);
			// A failed scenario is never also marked completed, and the end panel's view model
			// reports the failure.
			Assert.False(scenarios.hasScenarioCompleted);
			Assert.True(Object.FindObjectOfType<ScenarioEndPanel.ScenarioEndUIViewModel>().failedScenario);
		}

		[Fact]
		public void AScenarioOnAModuleThePlayerMayNotLoadIsRefused()
		{
			GameSceneFixture.StartEngine(NoMods());
			// The engine has no mods here, and the scenario is made to require the Expansion
			// module, so the start is refused with that exact message.
			GameData.instance.GetAsset<ScenarioDefinition>("Lumberjack").gameModule = Resources.Load<GameModule>("Modules/Expansion");
			Assert.Null(ScenarioUi.StartScenario("Lumberjack", out string error));
			Assert.Equal("This scenario needs the module Expansion.", error);
		}

		[Fact]
		public void InWinOneModeTheFirstNormalObjectiveMetCompletesTheScenario()
		{
			GameScene scene = StartScenario();
			// The mode is switched on after the scenario has started. One day completes objective
			// 1, as the first test shows, and that alone ends the scenario while objective 0 stays
			// open.
			scenarios.scenarioParameters.winOneMode = true;
			scene.RunDays(1);
			Assert.True(scenarios.hasScenarioCompleted);
			Assert.False(scenarios.IsCompleted(0));
		}

		[Fact]
		public void AnOptionalObjectiveLeftOpenDoesNotHoldTheScenarioBack()
		{
			// Making objective 0 optional leaves only objective 1 as required, so the scenario
			// completes on day one with objective 0 still incomplete.
			GameScene scene = StartScenario(scenario => scenario.scenarioData.objectivesData[0].boolLogicType = ScenarioObjectiveBoolLogicType.Optional);
			scene.RunDays(1);
			Assert.False(scenarios.IsCompleted(0));
			Assert.True(scenarios.hasScenarioCompleted);
		}

		[Fact]
		public void AnExportedScenarioIsListedAgainAndStartedAndAnInvalidOneCannotBeStarted()
		{
			// A fresh folder named with a GUID per run keeps the exports of earlier runs from
			// being listed again.
			string mods = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belnotor-scenarios-" + System.Guid.NewGuid().ToString("N"));
			StartScenario(null, mods);
			ScenarioDefinition scenario = scenarios.scenario;
			Transform exporter = Object.FindObjectOfType<ScenarioExporter>().transform;
			// The id is changed before each Export, so two files are written from the same started
			// scenario. The second one gets an objective amount of 0.
			scenario.id = "Exported";
			Click(exporter, "Export");
			scenario.id = "Broken";
			((ScenarioObjectiveAmountData)scenario.scenarioData.objectivesData[0]).amount = 0;
			Click(exporter, "Export");
			string mod = System.IO.Path.Combine(mods, "ExportedScenarios");
			// The export writes into the ExportedScenarios mod folder. The asserted files are the
			// world under assets for "Exported" and the JSON under content for "Broken", each
			// named with the definition's name and id.
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(mod, "assets", "Lumberjack-Exported.world")));
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(mod, "content", "Lumberjack-Broken.json")));

			// Restarting the engine on that folder loads both exports as mod content. "Broken" is
			// refused with the validation message, and "Exported" starts as an active scenario.
			GameSceneFixture.StartEngine(mods);
			Assert.Null(ScenarioUi.StartScenario("Broken", out string error));
			Assert.Contains("An objective asks for an amount of 0.", error);
			Assert.True(ScenarioUi.StartScenario("Exported", out error).RunUntilWorldReady(), error);
			Assert.Equal("Exported", scenarios.scenario.id);
			Assert.True(scenarios.isScenarioActive);
		}

		/// <summary>Opens the expandable list of the screen's option with that label, as its button does.</summary>
		private static T OpenList<T>(ScenarioOptionsUI screen, string label) where T : Component
		{
			// The search includes inactive children so that options whose objects are hidden are
			// found too. Turning the option's toggle on is what opens its list, and the
			// GetComponentInChildren<T> that follows, without includeInactive, then finds only the
			// list that is now showing.
			screen.GetComponentsInChildren<ActionOptionUI>(true).First(ui => ui.label.text == label).toggle.isOn = true;
			return screen.GetComponentInChildren<T>();
		}

		[Fact]
		public void TheOptionsChosenOnTheEditorsScreenAreExportedAsAScenarioThatIsPlayedAgain()
		{
			string mods = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belnotor-scenarios-" + System.Guid.NewGuid().ToString("N"));
			GameSceneFixture.StartEngine(mods);
			// The game modes screen's "NewScenario" button opens the screen for creating a
			// scenario, and its Play starts the scenario editor.
			GameObject create = OpenMenuScreen("NewScenario");
			string error = null;
			// Choose returns false and sets error when the option or its value is not found.
			Assert.True(NewGameUi.Choose(create, "Map size", "64", ref error), error);
			NewGameUi.Enter(create, "Seed", "7");
			Click(create.transform, "Play");
			Assert.True(SceneLoading.gameScene.RunUntilWorldReady());
			// The world is made in the scenario editor: no rivals, and terraforming (its menu open) and demolishing need no headquarters.
			Assert.True(scenarios.isEditing);
			Assert.Empty(ManagerBehaviour<AiPlayerManager>.instance.aiPlayers);
			Assert.True(BuildingTests.Bar.commands.First(c => c.command.commandName == "Demolish").isEnabled);
			// What is planted in the editor and the terrain as it stands are exported with the scenario.
			int tree = BuildingTests.FreeTile(2);
			BuildingTests.Bar.menu.groups[0].entries.First(e => e.name == "Plant trees").Invoke();
			BuildingTests.ClickAt(tree, 2);
			// The heights are copied before exporting, so the comparison after loading is against
			// the terrain as it was exported.
			byte[] heights = ManagerBehaviour<World>.instance.height.heights.ToArray();
			Click(GameObject.Find("ScenarioUi").transform, "EditScenario");
			ScenarioOptionsUI screen = Object.FindObjectOfType<ScenarioOptionsUI>();
			NewGameUi.Enter(screen.gameObject, "Id", "Edited");
			NewGameUi.Enter(screen.gameObject, "Seed", "12345");
			ScenarioObjectivesListViewUI objectives = OpenList<ScenarioObjectivesListViewUI>(screen, "Objectives");
			ScenarioObjectivesListViewUI.ObjectiveEntry[] entries = objectives.categories.SelectMany(c => c.objectiveEntries).ToArray();
			// The money objective is the only entry with no userData, and wood is found by name.
			// After selection, money becomes objective 0 and wood objective 1, as the assertions
			// below read them.
			ScenarioObjectivesListViewUI.ObjectiveEntry money = entries.Single(e => e.userData == null), wood = entries.Single(e => e.name == "Wood");
			money.ToggleSelected();
			money.ToggleOptional();
			wood.ToggleSelected();
			// The text "1,500 t" is parsed to the amount 1500, which is checked on objective 1
			// after loading.
			wood.SetAmountParsed("1,500 t");
			// One step up of the time limit gives the two-year limit that is read back from
			// constraint 1.
			wood.IncreaseTime(1);
			OpenList<ValueMaskListViewUIBuildings>(screen, "Restricted buildings").categories.SelectMany(c => c.elements).Single(e => e.name == "Warehouse").ToggleSelected();
			OpenList<ScenarioEventsListViewUI>(screen, "Permanent events").events.Single(e => e.name == "Lumber Boom").ToggleSelected();
			Click(screen, "Export");

			// Rebuilding the scene on the same mods folder lists the exported "Edited" scenario on
			// the Scenarios screen.
			GameSceneFixture.BuildScene(mods);
			ScenarioLoadUIViewModel load = OpenMenuScreen("Scenarios").GetComponentInChildren<ScenarioLoadUIViewModel>();
			load.SetSelectedScenario(load.categories.SelectMany(c => c.scenarios).Single(e => e.scenarioDefinition.id == "Edited"));
			Assert.True(load.canLoadSelectedScenario);
			Click(load, "Load");
			Assert.True(SceneLoading.gameScene.RunUntilWorldReady());
			ScenarioDefinition played = scenarios.scenario;
			Assert.False(scenarios.isEditing);
			// The seed entered on the options screen is kept in the parameters. The checks below
			// show that the world is loaded from the export and is not generated from this seed.
			Assert.Equal(12345, ManagerBehaviour<GameParametersManager>.instance.world.seed);
			Assert.Equal(2, scenarios.ObjectivesCount);
			Assert.True(scenarios.IsObjectiveOptional(0));
			Assert.False(scenarios.IsObjectiveOptional(1));
			Assert.Equal(1500, ((ScenarioObjectiveAmountData)played.scenarioData.objectivesData[1]).amount);
			Assert.Equal(2, ((ScenarioConstraintTimeData)played.scenarioData.constraintsData[1]).limit.years);
			Assert.Equal("Warehouse", played.scenarioParameters.restrictedBuildings.Single().name);
			Assert.Equal("Lumber Boom", played.scenarioParameters.permanentEvents.Single().data.eventName);
			// Its world is the exported one, not one generated again from its seed.
			Assert.IsType<ResourceNodeConstructable>(World.ResourceNodes.resourceNodes[tree]);
			Assert.Equal(heights, ManagerBehaviour<World>.instance.height.heights);
		}

		/// <summary>The host's start through the new game screen (a career game, which ends), run until the towns are laid out.</summary>
		private static GameScene PlainStart()
		{
			GameSceneFixture.StartEngine(NoMods());
			GameScene scene = NewGameUi.StartNewGame(7, 64, 0, "Normal", out string error);
			Assert.True(scene != null, error);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			// Runs frames, at most 2000, until no town has pending building requests, so towns are
			// fully laid out before a test looks at their shops or houses.
			for (int frame = 0; frame < 2000 && ManagerBehaviour<SettlementManager>.instance.settlements.Any(s => s.buildingQueue.pendingRequestCount > 0); frame++)
			{
				EngineLoop.RunFrame();
			}

			return scene;
		}

		/// <summary>Runs frames until the end-game manager has checked its conditions again (it checks each second of real time).</summary>
		private static void RunUntilChecked()
		{
			// The number of frames to run is ceil((updateInterval + 1) / unscaledDeltaTime). With
			// an interval of 1 and a delta of 0.02 that is 100 frames. The extra second makes sure
			// a full interval passes whatever point the timer was at.
			EngineLoop.RunFrames(Mathf.CeilToInt((ManagerBehaviour<EndGameManager>.instance.updateInterval + 1) / Time.unscaledDeltaTime));
		}

		[Fact]
		public void SellingTheConditionsAmountOfItsProductToATownsShopEndsTheGameInSuccess()
		{
			GameScene scene = PlainStart();
			BuildingTests.PlaceHeadquarters();
			ProductSoldEndGameCondition condition = GameData.instance.GetAsset<ProductSoldEndGameCondition>("ProductSold");
			// Picks the first town shop that sells the condition's product.
			Shop shop = ManagerBehaviour<SettlementManager>.instance.settlements.SelectMany(s => s.buildings.shops).First(s => s.sold.Contains(condition.product));
			// The player's planks unloaded at a town's market, as the player's trucks unload them.
			shop.storage.Put(condition.product, condition.amount - 1, Player.localPlayer);
			// One unit short of the condition's amount must not end the game, even after a check
			// has run.
			RunUntilChecked();
			Assert.False(ManagerBehaviour<EndGameManager>.instance.gameEnded);

			// The single extra unit brings the amount sold up to the condition's amount, and the
			// next check ends the game.
			shop.storage.Put(condition.product, 1, Player.localPlayer);
			RunUntilChecked();
			Assert.True(ManagerBehaviour<EndGameManager>.instance.gameEnded);
			EndGameUI panel = Object.FindObjectOfType<EndGameUI>();
			Assert.True(panel.gameObject.activeSelf);
			Assert.False(panel.isFailure);
			Assert.Equal("Timber trade", panel.title);
			Assert.Equal("You sold 50 Planks in a month.", panel.description);
			// The days run end once the end popup has paused the game.
			GameDate ended = ManagerBehaviour<TimeManager>.instance.today;
			scene.RunDays(30);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(ManagerBehaviour<TimeManager>.instance.today < ended.AddDays(30));
		}

		/// <summary>Runs frames until done or the days have passed.</summary>
		private static void RunFramesUntil(System.Func<bool> done, int days)
		{
			// The target date is fixed once. The loop then stops at whichever comes first, done or
			// that date, and asserts nothing itself.
			GameDate until = ManagerBehaviour<TimeManager>.instance.today.AddDays(days);
			while (!done() && ManagerBehaviour<TimeManager>.instance.today < until)
			{
				EngineLoop.RunFrame();
			}
		}

		[Fact]
		public void WhenTheLastTownHasDiedOutTheGameEndsInFailure()
		{
			PlainStart();
			SettlementBase[] settlements = ManagerBehaviour<SettlementManager>.instance.settlements.ToArray();
			// The town that is kept alive is the first one with more than one house, so it can
			// lose a house and still be standing for a while.
			SettlementBase last = settlements.First(s => s.buildings.houses.Count > 1);
			// Every other town declines a house a day unsupplied (a new game's towns wait 180 days).
			foreach (SettlementBase settlement in settlements.Where(s => s != last))
			{
				settlement.GetComponent<SettlementNeeds>().daysUnsuppliedBeforeDecline = 1;
			}

			EndGameManager endGame = ManagerBehaviour<EndGameManager>.instance;
			// Runs up to 30 days until every other town has died out. The end-game check after
			// that proves that one living town is enough to keep the game going.
			RunFramesUntil(() => settlements.All(s => s == last || s.isDead), 30);
			RunUntilChecked();
			Assert.True(settlements.All(s => s == last || s.isDead));
			Assert.False(endGame.gameEnded);

			// Only now does the last town decline quickly, and the game should end in failure once
			// it dies.
			last.GetComponent<SettlementNeeds>().daysUnsuppliedBeforeDecline = 1;
			RunFramesUntil(() => endGame.gameEnded, 30);
			Assert.True(last.isDead);
			Assert.True(endGame.gameEnded);
			EndGameUI panel = Object.FindObjectOfType<EndGameUI>();
			Assert.True(panel.isFailure);
			Assert.Equal("Ghost towns", panel.title);
		}

		[Fact]
		public void ARivalBuyingEveryBundleEndsTheGameInFailureAndTheEndPanelShowsItsValues()
		{
			GameScene scene = ReadyGame();
			BuildingTests.PlaceHeadquarters();
			AiPlayer rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			CompanySharesAgent shares = Player.localPlayer.Get<CompanySharesAgent>();
			// The bundles are copied to a list first, so the loop walks a fixed set whatever the
			// purchases do to shares.bundles.
			foreach (CompanyShareBundle bundle in shares.bundles.ToList())
			{
				shares.PurchaseBundle(rival, bundle);
			}

			// A single frame ends the game here, with no wait for the end-game timer.
			EngineLoop.RunFrame();
			Assert.True(ManagerBehaviour<EndGameManager>.instance.gameEnded);
			EndGameUI panel = Object.FindObjectOfType<EndGameUI>();
			Assert.True(panel.isFailure);
			Assert.Equal("Taken over", panel.title);
			// No full year has passed since the start, and total assets show the player's balance
			// formatted with group separators and no decimals.
			Assert.Equal(0, panel.years);
			Assert.Equal(ManagerBehaviour<MoneyManager>.instance.GetBalance(Player.localPlayer.money).ToString("N0"), panel.totalAssets);
			Assert.True(panel.score > 0);

			// The end popup shows after its wait and pauses the game until the player continues.
			EndPopup popup = panel.GetComponentInChildren<EndPopup>();
			float speed = Time.timeScale;
			// Runs frames for the popup's wait plus one second, using the same frame formula as
			// RunUntilChecked.
			EngineLoop.RunFrames(Mathf.CeilToInt((popup.timeToWait + 1) / Time.unscaledDeltaTime));
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
			// ContinuePlaying restores the speed that was saved before the pause, and a further
			// day then passes normally.
			Click(popup, "ContinuePlaying");
			Assert.Equal(speed, Time.timeScale);
			GameDate today = ManagerBehaviour<TimeManager>.instance.today;
			scene.RunDays(1);
			Assert.Equal(today.AddDays(1), ManagerBehaviour<TimeManager>.instance.today);

			// Keep playing closes the panel for good: the met takeover does not reopen it.
			Click(panel, "KeepPlaying");
			// One frame after KeepPlaying the panel is inactive, even though the takeover
			// condition is still met.
			EngineLoop.RunFrame();
			Assert.False(panel.gameObject.activeSelf);
		}
	}
}
