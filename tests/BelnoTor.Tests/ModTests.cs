/*
 * Runs the host's mod loading end to end against mod folders written to a temporary directory that
 * each test gets fresh. WriteMod lays out desc.json, content/content.json and, where a test adds
 * them, code and assets folders. Load restarts the engine through GameSceneFixture.BuildScene,
 * which loads the mods from that folder, collects the loader's status lines in printed and hands
 * back the cached ModLoader. Every Load starts a fresh engine, but the enabled state and order
 * persist in the player preferences, so a test can reorder or disable mods and then call Load
 * again to see the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoTor.Host;
using Newtonsoft.Json;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>A test mod's code: records when the mod loader calls it.</summary>
	public class RecordingMod : Mod
	{
		/// <summary>
		/// Static, so it outlives every ModLoader and test in the process; the test that ships this
		/// class as mod code clears it before loading so that only that load's calls are counted.
		/// </summary>
		public static readonly List<string> calls = new List<string>();

		/// <summary>
		/// Appended first; the test expects exactly "loaded" then "all loaded" for a single mod.
		/// </summary>
		public override void OnModWasLoaded()
		{
			calls.Add("loaded");
		}

		/// <summary>
		/// Appended after OnModWasLoaded, which puts it second in the calls list when only one mod
		/// is loaded.
		/// </summary>
		public override void OnAllModsLoaded()
		{
			calls.Add("all loaded");
		}
	}

	/// <summary>
	/// Mods from a temporary mods folder and workshop, loaded by the host's start; mod names carry
	/// a tag of their own, since the enabled state and order persist in the player preferences.
	/// </summary>
	[Collection("Engine")]
	public class ModTests : IDisposable
	{
		/// <summary>
		/// One mod's worth of content. Its recipe uses IronOre, which this JSON does not define, so
		/// the name has to resolve to the game's own product. The mill's "Factories" category is
		/// the menu the first test opens to place it.
		/// </summary>
		private const string SteelContent = @"[
			{""type"": ""BelnoTor.ProductDefinition"", ""object"": {""name"": ""Steel"", ""displayName"": ""Steel""}},
			{""type"": ""BelnoTor.Building"", ""object"": {""name"": ""SteelMill"", ""buildingName"": ""Steel mill"", ""baseCost"": 20000,
				""spawnDust"": ""Dust"", ""topoXMaxOffset"": 1, ""topoYMaxOffset"": 1, ""connections"": [], ""category"": ""Factories"", ""restrictions"": [""MillGround"", ""MillPermit""]}},
			{""type"": ""BelnoTor.CanBuildAtRestriction"", ""object"": {""name"": ""MillGround"", ""validationError"": ""Blocked""}},
			{""type"": ""BelnoTor.OwnsPermitRestriction"", ""object"": {""name"": ""MillPermit"", ""validationError"": ""No permit"", ""validateAffectedTilesWithTags"": []}},
			{""type"": ""BelnoTor.Recipe"", ""object"": {""name"": ""SteelRecipe"", ""displayName"": ""Steel"", ""gameDays"": 2, ""requiredModules"": [""SteelMill""],
				""ingredients"": [{""productName"": ""IronOre"", ""amount"": 2}], ""result"": [{""productName"": ""Steel"", ""amount"": 1}]}}
		]";

		/// <summary>
		/// One entry for each content model type that EachContentModelMapsItsJsonOntoTheGameData
		/// checks. Names refer to one another (Alloy implies Metal, Metals sits under Materials,
		/// SteelMill uses OnDeepWater), so a reference that fails to resolve shows up as a null or
		/// a mismatch in that test.
		/// </summary>
		private const string ContentModels = @"[
			{""type"": ""BelnoTor.ProductTag"", ""object"": {""name"": ""Metal"", ""onlyImplicit"": true, ""impliedTags"": []}},
			{""type"": ""BelnoTor.ProductTag"", ""object"": {""name"": ""Alloy"", ""impliedTags"": [""Metal""]}},
			{""type"": ""BelnoTor.DataCategory"", ""object"": {""name"": ""Materials"", ""displayName"": ""Materials""}},
			{""type"": ""BelnoTor.DataCategory"", ""object"": {""name"": ""Metals"", ""displayName"": ""Metals"", ""parentCategory"": ""Materials""}},
			{""type"": ""BelnoTor.Formula"", ""object"": {""name"": ""SteelPrice"", ""formula"": ""40 + 60""}},
			{""type"": ""BelnoTor.ProductDefinition"", ""object"": {""name"": ""Steel"", ""displayName"": ""Steel ingots"", ""isEndgameProduct"": true,
				""tags"": [""Alloy""], ""category"": ""Metals"", ""priceFormula"": ""SteelPrice"", ""visualRepresentation"": ""Dust""}},
			{""type"": ""BelnoTor.BuildingTag"", ""object"": {""name"": ""Heavy""}},
			{""type"": ""BelnoTor.CanBuildAtExRestriction"", ""object"": {""name"": ""OnDeepWater"", ""validationError"": ""Too shallow"",
				""minimumWaterDepth"": 2, ""waterTag"": ""Sea"", ""validateConnectionTiles"": false}},
			{""type"": ""BelnoTor.Building"", ""object"": {""name"": ""SteelMill"", ""buildingName"": ""Steel mill"", ""spawnDust"": ""Dust"", ""tags"": [""Heavy""],
				""restrictions"": [""OnDeepWater""], ""nameFormat"": ""%n no. %i"", ""topoXMaxOffset"": 2, ""topoYMaxOffset"": 1, ""connections"": []},
				""components"": [{""type"": ""BelnoTor.BuildingEffectsChecker"", ""object"": {""offsetAnimations"": false, ""updateInterval"": 2}}]},
			{""type"": ""BelnoTor.LoanInfo"", ""object"": {""name"": ""Starter"", ""type"": ""STARTER"", ""displayName"": ""Starter loan"", ""amount"": 1000, ""duration"": 12}},
			{""type"": ""BelnoTor.SettlementNameList"", ""object"": {""name"": ""Hamlets"", ""displayName"": ""Hamlets"", ""names"": [""Ashby"", ""Brook""]}},
			{""type"": ""BelnoTor.TechTreeCategory"", ""object"": {""name"": ""Metallurgy"", ""displayName"": ""Metallurgy"", ""parentCategory"": ""Materials"", ""uiOrder"": 3}},
			{""type"": ""BelnoTor.ResourceNode"", ""object"": {""name"": ""SteelNode"", ""displayName"": ""Steel node"", ""product"": ""Steel""}},
			{""type"": ""BelnoTor.Region"", ""object"": {""name"": ""Valley"", ""regionalBuilding"": ""SteelMill"", ""settlement"": ""Hamlet""}},
			{""type"": ""BelnoTor.ScenarioDefinition"", ""object"": {""id"": ""SteelAge"", ""gameModule"": ""92a10bbb-99f4-4aef-96e1-fdac26417c81"",
				""scenarioParameters"": {""scenarioName"": ""Steel age"", ""objectives"": [], ""globalConstraints"": [], ""permanentEvents"": [], ""restrictedBuildings"": [""SteelMill""], ""restrictedTags"": []}}},
			{""type"": ""BelnoTor.ContractGenerator"", ""object"": {""name"": ""Contracts"", ""penaltyPercentage"": 0.25}},
			{""type"": ""BelnoTor.Settlement"", ""object"": {""name"": ""Hamlet"", ""contractGenerator"": ""Contracts""}},
			{""type"": ""BelnoTor.ConnectivityWaypointSet"", ""object"": {""name"": ""CanalLocks"", ""pointSets"": []}},
			{""type"": ""BelnoTor.ConnectivityNetwork"", ""object"": {""name"": ""Canal"", ""networkName"": ""Canal"", ""previewLayer"": [], ""realityLayer"": [], ""buildingConnectionsPreviewLayer"": [], ""waypointSet"": ""CanalLocks""}},
			{""type"": ""BelnoTor.StaticWorldEventData"", ""object"": {""name"": ""SteelRush"", ""displayName"": ""Steel rush"", ""easy"": {""effects"": [
				{""type"": ""BuildingCost"", ""modifier"": 20, ""buildingFilter"": {""fromBuildings"": [""SteelMill""], ""fromTags"": []}},
				{""type"": ""ProductPrice"", ""modifier"": 10, ""productFilter"": {""fromProducts"": [""Steel""], ""fromTags"": [], ""categoryRestrictions"": []}}]},
				""normal"": {""effects"": []}, ""hard"": {""effects"": []}}}
		]";

		/// <summary>
		/// A new folder for each test, because xUnit creates a new ModTests instance per test;
		/// Dispose deletes it along with everything written under it.
		/// </summary>
		private readonly string mods = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belnotor-mods-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Eight hex characters, appended to every mod name so that the enabled state and order
		/// that earlier runs left in the player preferences never match these mods.
		/// </summary>
		private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
		/// <summary>
		/// Receives the status lines that mod loading prints; tests look for lines that start with
		/// "Loading mod " or "Mod error at ".
		/// </summary>
		private readonly List<string> printed = new List<string>();

		/// <summary>
		/// Sets the workshop folder before any Load runs, placed inside the mods folder so that
		/// Dispose's recursive delete also removes it.
		/// </summary>
		public ModTests()
		{
			LocalSteam.workshopFolder = System.IO.Path.Combine(mods, "workshop");
			Directory.CreateDirectory(mods);
		}

		/// <summary>
		/// Undoes the global state the tests change: the workshop folder, the DLC ownership that
		/// the DLC test turns on, and the files on disk.
		/// </summary>
		public void Dispose()
		{
			LocalSteam.workshopFolder = null;
			LocalSteam.SetDlcOwned(new AppId_t(0), false);
			Directory.Delete(mods, true);
		}

		/// <summary>
		/// Used for every name that goes into desc.json, dependencies included, so that a
		/// dependency still matches the tagged name of the mod it points to.
		/// </summary>
		private string Name(string name)
		{
			return name + tag;
		}

		/// <summary>
		/// With a null name no desc.json is written, which the tests use to build a folder that is
		/// not a mod, or one whose desc they overwrite afterwards. With null content no content
		/// folder is created. Dependencies are given untagged and tagged here.
		/// </summary>
		private string WriteMod(string folder, string name, string content = null, params string[] dependencies)
		{
			string path = System.IO.Path.Combine(mods, folder);
			Directory.CreateDirectory(path);
			if (name != null)
			{
				var desc = new ModDesc { name = Name(name), description = "A test mod", versionString = "1.0", dependencies = dependencies.Select(Name).ToList() };
				File.WriteAllText(System.IO.Path.Combine(path, "desc.json"), JsonConvert.SerializeObject(desc));
			}

			if (content != null)
			{
				Directory.CreateDirectory(System.IO.Path.Combine(path, "content"));
				File.WriteAllText(System.IO.Path.Combine(path, "content", "content.json"), content);
			}

			return path;
		}

		/// <summary>
		/// Each call restarts the engine and reloads every mod from the folder, so calling it twice
		/// shows what persisted from the first load.
		/// </summary>
		private ModLoader Load()
		{
			GameSceneFixture.BuildScene(mods, printed.Add);
			return CachedManagerBehaviour<ModLoader>.instance;
		}

		/// <summary>
		/// Strips the tag again so that assertions can compare against plain names such as "Steel".
		/// </summary>
		private string[] Names(IEnumerable<ModInstance> instances)
		{
			return instances.Select(mod => mod.description.name.Replace(tag, "")).ToArray();
		}

		[Fact]
		public void ModsLoadTheirCodeAssetsAndContentAndTheGameUsesTheirProductRecipeAndBuilding()
		{
			// The mod gets code, assets and content, which exercises all three parts of the loader
			// at once.
			string steel = WriteMod("Steel", "Steel", SteelContent);
			Directory.CreateDirectory(System.IO.Path.Combine(steel, "code"));
			// Ships this test assembly as the mod's code, which is what makes RecordingMod's
			// callbacks run during loading.
			File.Copy(typeof(RecordingMod).Assembly.Location, System.IO.Path.Combine(steel, "code", "Recording.dll"));
			Directory.CreateDirectory(System.IO.Path.Combine(steel, "assets"));
			// A 2 by 2 texture, encoded to PNG, so the loader has a real image to turn into the
			// SteelIcon sprite.
			var icon = new Texture2D(2, 2);
			File.WriteAllBytes(System.IO.Path.Combine(steel, "assets", "SteelIcon.png"), icon.EncodeToPNG());
			RecordingMod.calls.Clear();

			GameScene scene = GameSceneFixture.BuildScene(mods, printed.Add);
			// Seed 7, a 64-tile world and no AI players.
			scene.StartNewGame(scene.CreateWorldParameters(7, 64, 0), GameScene.LoadDifficulty("Normal"));

			Assert.Equal(new[] { "loaded", "all loaded" }, RecordingMod.calls);
			Assert.Contains(printed, line => line.StartsWith("Loading mod " + Name("Steel")));
			ModLoader loader = CachedManagerBehaviour<ModLoader>.instance;
			Assert.NotNull(loader.assets.GetAsset<Sprite>("SteelIcon"));
			ProductDefinition product = GameData.instance.GetAsset<ProductDefinition>("Steel");
			Building mill = GameData.instance.GetAsset<Building>("SteelMill");
			Assert.Equal("Steel mill", mill.buildingName);
			Assert.NotNull(mill.spawnDust);
			Recipe recipe = Assert.Single(RecipeDatabase.instance.GetRecipes(product));
			// IronOre comes from the game's data, not from the mod, so it must be the same
			// instance.
			Assert.Same(GameData.instance.GetAsset<ProductDefinition>("IronOre"), recipe.firstIngredient);
			Assert.Equal(new[] { mill }, recipe.requiredModules);
			// After world generation the product must still be the same instance that the mod's
			// content created.
			Assert.True(scene.RunUntilWorldReady());
			Assert.Same(product, GameData.instance.GetAsset<ProductDefinition>("Steel"));

			// Places the mill through the same menu path a player uses: the Factories command, its
			// "Steel mill" entry, then a click on a free tile in the headquarters' region.
			Building hq = BuildingTests.PlaceHeadquarters();
			BuildingTests.RunCommand("Factories");
			BuildingTests.Entry("Steel mill").Invoke();
			int tile = BuildingTests.FreeTile(2, region => region == hq.region);
			BuildingTests.ClickAt(tile);
			Building placed = ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);
			Assert.Same(mill, placed.prefab);
			Assert.Same(Player.localPlayer, placed.buildingOwner);
			Assert.NotNull(ProductionTests.Panel<ProductStorageUIView>(placed));
		}

		[Fact]
		public void EachContentModelMapsItsJsonOntoTheGameData()
		{
			WriteMod("Content", "Content", ContentModels);

			ModLoader loader = Load();

			GameData data = GameData.instance;
			ProductTag metal = data.GetAsset<ProductTag>("Metal");
			ProductDefinition steel = data.GetAsset<ProductDefinition>("Steel");
			DataCategory materials = data.GetAsset<DataCategory>("Materials");
			Assert.True(metal.onlyImplicit);
			Assert.Equal("Steel ingots", steel.productName);
			Assert.True(steel.endGameProduct);
			Assert.True(steel.HasTag(metal));
			// The formula is "40 + 60", so the evaluated price is 100.
			Assert.Equal(100, steel.price.Evaluate(null));
			Assert.Same(loader.assets.GetAsset<GameObject>("Dust"), steel.visualRepresentation);
			Assert.Same(materials, data.GetAsset<DataCategory>("Metals").parentCategory);
			Assert.Equal(new[] { steel }, data.GetAssets<ProductDefinition>(materials));

			Building mill = data.GetAsset<Building>("SteelMill");
			Assert.True(mill.HasTag(data.GetAsset<BuildingTag>("Heavy")));
			Assert.Equal("%n no. %i", mill.GetComponent<BuildingNameGenerator>().nameFormat);
			// Only the max offsets are given (x 2, y 1); the min offsets stay 0, which gives {0,
			// 2, 0, 1}.
			Assert.Equal(new[] { 0, 2, 0, 1 }, new[] { mill.topology.xMinOffset, mill.topology.xMaxOffset, mill.topology.yMinOffset, mill.topology.yMaxOffset });
			var deepWater = Assert.IsType<CanBuildAtExRestriction>(Assert.Single(mill.GetComponent<BuildingPlacementValidator>().restrictions));
			Assert.Equal(new object[] { "Too shallow", 2, "Sea", false }, new object[] { deepWater.validationError, deepWater.minimumWaterDepth, deepWater.waterTag, deepWater.validateConnectionTiles });

			BuildingEffectsChecker effects = mill.GetComponent<BuildingEffectsChecker>();
			// The JSON's updateInterval of 2 shows up as averageUpdateInterval.
			Assert.Equal(new object[] { false, 2f }, new object[] { effects.offsetAnimations, effects.averageUpdateInterval });
			LoanInfo loan = data.GetAsset<LoanInfo>("Starter");
			Assert.Equal(new object[] { LoanType.STARTER, "Starter loan", 1000f, 12 }, new object[] { loan.type, loan.title, loan.amount, loan.duration });
			Assert.Equal(new[] { "Ashby", "Brook" }, data.GetAsset<SettlementNameList>("Hamlets").names);
			TechTreeCategory metallurgy = data.GetAsset<TechTreeCategory>("Metallurgy");
			Assert.Equal(new object[] { "Metallurgy", materials, 3 }, new object[] { metallurgy.categoryName, metallurgy.parentCategory, metallurgy.uiOrder });
			Assert.Same(steel, data.GetAsset<ResourceNode>("SteelNode").resourceProduct);
			Region valley = data.GetAsset<Region>("Valley");
			Assert.Same(mill, valley.regionalBuilding);
			Assert.Same(data.GetAsset<Settlement>("Hamlet"), valley.settlement);

			ScenarioDefinition scenario = data.GetAsset<ScenarioDefinition>("SteelAge");
			Assert.Equal("Steel age", scenario.scenarioParameters.scenarioName);
			Assert.Equal(new[] { mill }, scenario.scenarioParameters.restrictedBuildings);
			// The scenario's gameModule id is expected to resolve to the same module that
			// Resources loads from BaseModulePath.
			Assert.Equal(Resources.Load<GameModule>(GameScene.BaseModulePath), scenario.gameModule);

			ContractGenerator contracts = data.GetAsset<ContractGenerator>("Contracts");
			Assert.Equal(0.25f, contracts.penaltyPercentage);
			Assert.Same(contracts, data.GetAsset<Settlement>("Hamlet").GetComponent<SettlementContractManager>().contractGenerator);

			Assert.Same(data.GetAsset<ConnectivityWaypointSet>("CanalLocks"), data.GetAsset<ConnectivityNetwork>("Canal").waypointSet);

			// Each effect gives only the filter its type uses.
			StaticWorldEventData rush = data.GetAsset<StaticWorldEventData>("SteelRush");
			// The BuildingCost effect gets its building filter resolved to the mod's SteelMill.
			Assert.Equal(new[] { mill }, rush.easy.effects[0].buildingFilter.fromBuildings);
			// The rush's ProductPrice effect already names Steel in its product filter, so the
			// test expects the event to need no product selection.
			Assert.False(ScenarioEventsListViewUI.EventNeedProductSelection(rush));
		}

		[Fact]
		public void IndependentModsFollowTheStoredOrderAndDependentModsComeAfterTheirDependencies()
		{
			// B depends on C and D depends on B; A and C have no dependencies.
			WriteMod("A", "A");
			WriteMod("B", "B", null, "C");
			WriteMod("C", "C");
			WriteMod("D", "D", null, "B");
			ModLoader loader = Load();
			// Only A and C have no dependencies. Sorting by tagged name keeps them as A, C,
			// because every name carries the same tag.
			List<ModInstance> independent = loader.allMods.Where(mod => mod.description.dependencies.Count == 0).OrderBy(mod => mod.description.name).ToList();
			// The order is stored in the player preferences, so it takes effect at the next Load,
			// not on this loader.
			loader.SetModOrder(independent);
			// A and C follow the stored order; B goes after its dependency C, and D after B,
			// giving A, C, B, D.
			Assert.Equal(new[] { "A", "C", "B", "D" }, Names(Load().loadedMods));

			independent.Reverse();
			loader.SetModOrder(independent);
			// Reversing the stored order gives C, A; B and D still follow their dependencies.
			Assert.Equal(new[] { "C", "A", "B", "D" }, Names(Load().loadedMods));
		}

		[Fact]
		public void AFolderWithoutDescIsSkipped()
		{
			// Has content but no desc.json, so it must be skipped without counting as a failure.
			WriteMod("NotAMod", null, SteelContent);
			WriteMod("Steel", "Steel", SteelContent);

			ModLoader loader = Load();

			Assert.False(loader.loadingModsFailed);
			Assert.Equal(new[] { "Steel" }, Names(loader.allMods));
		}

		[Fact]
		public void ABrokenDescStopsLoadingAndThePopupShowsTheError()
		{
			WriteMod("Steel", "Steel", SteelContent);
			// The desc.json is cut off mid-object, so it cannot be parsed and no mod name can be
			// read from it.
			File.WriteAllText(System.IO.Path.Combine(WriteMod("Broken", null), "desc.json"), "{ \"name\": ");

			ModLoader loader = Load();

			ErrorPopupViewModel popup = UnityEngine.Object.FindObjectOfType<ErrorPopupViewModel>();
			Assert.True(loader.loadingModsFailed);
			Assert.True(popup.visible);
			// The name could not be read, so the popup can only point to the folder.
			Assert.False(popup.faultyModKnown);
			Assert.Equal(System.IO.Path.Combine(mods, "Broken"), popup.modPath);
			// A failed load leaves no mod code instantiated, and Steel's content is not applied
			// either.
			Assert.Empty(loader.loadedMods.SelectMany(mod => mod.mods));
			Assert.Null(GameData.instance.GetAsset<ProductDefinition>("Steel"));
			Assert.Contains(printed, line => line.StartsWith("Mod error at " + popup.modPath));
		}

		[Fact]
		public void ContentThatCannotBeReadIsReportedAndItsModDisabled()
		{
			// The content is a single object of an unknown type, not an array, and the error is
			// expected to name that type.
			WriteMod("Bad", "Bad", @"{""type"": ""BelnoTor.NoSuchThing"", ""object"": {}}");
			WriteMod("Steel", "Steel", SteelContent);

			ModLoader loader = Load();

			ErrorPopupViewModel popup = UnityEngine.Object.FindObjectOfType<ErrorPopupViewModel>();
			Assert.Equal(Name("Bad"), popup.modName);
			Assert.Contains("BelnoTor.NoSuchThing", popup.error);
			// Reloading shows that the failure disabled Bad persistently, while Steel, which was
			// fine, now loads.
			ModLoader again = Load();
			Assert.False(again.loadingModsFailed);
			Assert.Equal(new[] { "Bad" }, Names(again.disabledMods));
			Assert.Equal(new[] { "Steel" }, Names(again.loadedMods));
		}

		[Fact]
		public void TheModManagerListsReordersEnablesAndDisablesModsAndAsksForARestart()
		{
			WriteMod("A", "A");
			WriteMod("B", "B");
			WriteMod("Steel", "Steel", SteelContent);
			GameScene scene = GameSceneFixture.BuildScene(mods, printed.Add);
			MainMenu menu = CachedManagerBehaviour<MainMenu>.instance;
			GameObject gameModes = menu.views.First(view => view.id == MainMenu.ViewId.GAME_MODES).root;
			GameObject modManagerRoot = menu.views.First(view => view.id == MainMenu.ViewId.MOD_MANAGER).root;

			// Opens the mod manager through the game modes view's Mods button, as a player would.
			gameModes.transform.Find("Mods").GetComponent<Button>().onClick.Invoke();

			ModManagerViewModel modManager = modManagerRoot.GetComponent<ModManagerViewModel>();
			Assert.True(modManagerRoot.activeSelf);
			Assert.False(modManager._mainNavigation.gameObject.activeSelf);
			string[] listed = modManager.mods.Select(mod => mod.name).ToArray();
			// The listing follows the stored order, which the test does not control, so only the
			// sorted names are compared.
			Assert.Equal(new[] { "A", "B", "Steel" }.Select(Name), listed.OrderBy(name => name));
			Assert.False(modManager.mods[0].canMoveUp);
			// The first row's Up takes no click.
			EconomyTests.ClickRow(modManager, "Mods", 0, "Up");
			Assert.Equal(listed, modManager.mods.Select(mod => mod.name));
			Assert.DoesNotContain(scene.log, line => line.StartsWith("Exception"));

			// Moves the first row down, which swaps the first two rows, then toggles Steel off
			// wherever it is listed.
			EconomyTests.ClickRow(modManager, "Mods", 0, "Down");
			EconomyTests.ClickRow(modManager, "Mods", modManager.mods.FindIndex(mod => mod.name == Name("Steel")), "Toggle");
			modManagerRoot.transform.Find("Back").GetComponent<Button>().onClick.Invoke();

			// After Back, the rows keep the swapped order, and the changes raise the modsChanged
			// dialog.
			Assert.Equal(new[] { listed[1], listed[0], listed[2] }, modManager.mods.Select(mod => mod.name));
			Assert.True(menu.dialog.gameObject.activeSelf);
			Assert.Equal(menu.dialogs.modsChanged.title, menu.dialog.titleText.text);
			// The dialog's second option leaves the mod manager and returns to the game modes
			// view.
			menu.dialog.option2Button.onClick.Invoke();
			Assert.True(gameModes.activeSelf);
			Assert.False(modManagerRoot.activeSelf);

			ModLoader restarted = Load();
			// The new engine loads the swapped order with Steel left out, and Steel's product is
			// gone from the game data.
			Assert.Equal(new[] { listed[1], listed[0], listed[2] }.Where(name => name != Name("Steel")), restarted.loadedMods.Select(mod => mod.description.name));
			Assert.Equal(new[] { "Steel" }, Names(restarted.disabledMods));
			Assert.Null(GameData.instance.GetAsset<ProductDefinition>("Steel"));
		}

		[Fact]
		public void LeavingTheModManagerWithoutChangesAsksNothing()
		{
			WriteMod("A", "A");
			Load();
			MainMenu menu = CachedManagerBehaviour<MainMenu>.instance;
			// Navigates straight to the manager, without the Mods button, because only leaving it
			// with nothing changed is tested.
			menu.NavigateTo(MainMenu.ViewId.MOD_MANAGER);
			GameObject modManagerRoot = menu.views.First(view => view.id == MainMenu.ViewId.MOD_MANAGER).root;

			modManagerRoot.transform.Find("Back").GetComponent<Button>().onClick.Invoke();

			Assert.False(menu.dialog.gameObject.activeSelf);
			Assert.False(modManagerRoot.activeSelf);
		}

		[Fact]
		public void WorkshopModsAreFoundThroughTheSubscribedItems()
		{
			// Written under the workshop folder set in the constructor. The workshop folder itself
			// holds no desc.json, so only the 4711 folder is a mod.
			WriteMod(System.IO.Path.Combine("workshop", "4711"), "Steel", SteelContent);

			ModLoader loader = Load();

			Assert.Equal(new[] { "Steel" }, Names(loader.loadedMods));
			Assert.NotNull(GameData.instance.GetAsset<ProductDefinition>("Steel"));
		}

		[Fact]
		public void AModuleWhoseDlcIsNotOwnedDoesNotLoadAndTheBaseModuleAlwaysDoes()
		{
			// The scenario's gameModule id is expected to resolve to a module named "Expansion",
			// which the assertions below check.
			WriteMod("Scenario", "Scenario", @"{""type"": ""BelnoTor.ScenarioDefinition"", ""object"": {""id"": ""Expanded"", ""gameModule"": ""50d8d32f-4e87-4b6d-86a2-903d8149eb35"",
				""scenarioParameters"": {""objectives"": [], ""globalConstraints"": [], ""permanentEvents"": [], ""restrictedBuildings"": [], ""restrictedTags"": []}}}");
			ModLoader loader = Load();

			// The base module's asset Dust loads, but ExpansionVisualization does not while the
			// DLC is not owned.
			Assert.NotNull(loader.assets.GetAsset<GameObject>("Dust"));
			Assert.Null(loader.assets.GetAsset<GameObject>("ExpansionVisualization"));
			GameModule expansion = GameData.instance.GetAsset<ScenarioDefinition>("Expanded").gameModule;
			Assert.Equal("Expansion", expansion.displayName);
			Assert.False(DlcManager.CanLoadGameModule(expansion));
			Assert.True(DlcManager.CanLoadGameModule(Resources.Load<GameModule>(GameScene.BaseModulePath)));

			// Marks the DLC as owned; Dispose clears this again. The reload then brings in the
			// expansion's asset.
			LocalSteam.SetDlcOwned(new AppId_t(0), true);
			Assert.NotNull(Load().assets.GetAsset<GameObject>("ExpansionVisualization"));
		}
	}
}
