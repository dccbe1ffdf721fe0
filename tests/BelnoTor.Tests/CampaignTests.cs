/*
 * Drives the campaign controller, its objectives and the achievement manager through a hosted game
 * scene, the way a player would: camera input, building placement, research, commands and loan
 * clicks. Each scenario starts from ReadyGame, which stages an optional campaign before the game
 * starts and fails with the world generator's message if the world never becomes ready. Campaign
 * progress shows up as log lines that the tests match through Step, and the controller's
 * currentStep becomes null once a campaign ends. The objective tests create each objective as a
 * ScriptableObject, set its fields, and call CheckCompleted against a fresh or live
 * CampaignStatistics before reading isCompleted and progressString.
 */
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>The campaign's and the achievements' jobs from the host's scene, then the objectives' rules.</summary>
	[Collection("Engine")]
	public class CampaignTests
	{
		/// <summary>
		/// Staging has to happen before StartNewGame, because it writes into the same world
		/// parameters the game is started with; the assert holds trivially when no campaign is
		/// asked for.
		/// </summary>
		private static GameScene ReadyGame(bool achievements = false, string campaign = null)
		{
			GameScene scene = GameSceneFixture.BuildScene();
			WorldParameters world = scene.CreateWorldParameters(7, 64, 2);
			world.enableAchievements = achievements;
			Assert.True(campaign == null || CampaignUi.StageCampaign(world, campaign));
			scene.StartNewGame(world, GameScene.LoadDifficulty("Normal"));
			// On failure, the assert message is the generation result's message, or null if there
			// is none.
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		/// <summary>
		/// Invokes the button's onClick directly, so the click goes through even if the button is
		/// inactive or not interactable.
		/// </summary>
		private static void Click(Component panel, string button)
		{
			panel.transform.Find(button).GetComponent<Button>().onClick.Invoke();
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TakingALoanLogsTheBorrowersProgressAndMeetsItOnlyWhenAchievementsAreEnabled(bool enabled)
		{
			// The headquarters goes down before the save so that the reloaded game already has one
			// and LoansPanel does not have to place it.
			ReadyGame(enabled);
			BuildingTests.PlaceHeadquarters();
			// Whether they are enabled is kept through a quicksave and quickload.
			SavegameTests.Quicksave();
			BuildingTests.PressKey(KeyCode.F9);
			// After the F9 quickload, the old scene's objects are gone, so the scene, the
			// achievement and the panel are all looked up again from the loaded game.
			GameScene scene = SceneLoading.gameScene;
			Assert.True(scene.RunUntilWorldReady());
			Achievement borrower = ManagerBehaviour<AchievementManager>.instance.achievements.Single(a => a.achievementId == "borrower");
			LoansPanelUIViewModel panel = EconomyTests.LoansPanel();

			// The first offer, reduced once, comes to 240000; the log shows that against the
			// achievement's 250000, so the first loan alone does not earn it.
			EconomyTests.ClickRow(panel, "Offers", 0, "Take");
			Click(panel, "LessAmount");
			Click(panel, "Confirm");
			Assert.Equal(enabled, scene.log.Contains("Log: Achievement progress: Borrower 240000/250000"));
			Assert.False(borrower.achieved);

			// A second, full offer takes the borrowed total past 250000, so the achievement is
			// met, but only when achievements were enabled at the start.
			EconomyTests.ClickRow(panel, "Offers", 0, "Take");
			Click(panel, "Confirm");
			Assert.Equal(enabled, borrower.achieved);
		}

		/// <summary>Holds the axis or the scroll wheel for a frame, as a player moves or zooms the camera.</summary>
		private static void MoveCamera(bool zoom)
		{
			// A scroll up counts as a zoom and a vertical axis value counts as a keyboard move;
			// these are the two manipulation kinds the Founder campaign checks.
			if (zoom)
			{
				Input.SetMouseScrollDelta(Vector2.up);
			}
			else
			{
				Input.SetAxis("Vertical", 1f);
			}

			// Both inputs are reset after the single frame; otherwise the camera would keep moving
			// or zooming during the days run later.
			EngineLoop.RunFrame();
			Input.SetMouseScrollDelta(Vector2.zero);
			Input.SetAxis("Vertical", 0f);
		}

		/// <summary>
		/// For example, Step(2, "Found your headquarters.") gives "Log: Campaign step 2/4: Found
		/// your headquarters.", which matches how the controller logs every step of a four-step
		/// campaign.
		/// </summary>
		private static string Step(int number, string description) => $"Log: Campaign step {number}/4: {description}";

		[Fact]
		public void TheFounderCampaignRunsItsStepsInOrderAsThePlayerPlaysAndEnds()
		{
			GameScene scene = ReadyGame(campaign: "Founder");
			Vector3 camera = ManagerBehaviour<CameraManager>.instance.transform.position;
			// Checking that the camera actually moved shows the axis input reached the camera
			// manager, and not just the statistics.
			MoveCamera(false);
			Assert.NotEqual(camera, ManagerBehaviour<CameraManager>.instance.transform.position);
			scene.RunDays(1);
			Assert.Contains(Step(1, "Welcome to your company."), scene.log);
			// The keyboard move alone leaves step 2 locked; step 1 still needs the zoom before the
			// campaign advances.
			Assert.DoesNotContain(Step(2, "Found your headquarters."), scene.log);
			MoveCamera(true);
			scene.RunDays(1);
			Assert.Contains(Step(2, "Found your headquarters."), scene.log);

			BuildingTests.PlaceHeadquarters();
			// The building mode showed the grid.
			Assert.Contains("grid", ManagerBehaviour<Campaign.CampaignController>.instance.statistics.showedMapOverlays);
			scene.RunDays(1);
			Assert.Contains(Step(3, "Research wood and look at the gatherers."), scene.log);
			// Research on its own is not enough for step 3: the objective also waits until the
			// Gatherers command has been used.
			ProductionTests.Research("Wood");
			scene.RunDays(1);
			Assert.DoesNotContain(Step(4, "Grow your company."), scene.log);
			BuildingTests.RunCommand("Gatherers");
			scene.RunDays(1);
			Assert.Contains(Step(4, "Grow your company."), scene.log);

			// Taking any loan completes the last step, and after the next day the controller
			// reports the campaign as finished and clears its current step.
			LoansPanelUIViewModel panel = EconomyTests.LoansPanel();
			EconomyTests.ClickRow(panel, "Offers", 0, "Take");
			Click(panel, "Confirm");
			scene.RunDays(1);
			Assert.Contains("Log: Campaign 'Founder' finished.", scene.log);
			Assert.Null(ManagerBehaviour<Campaign.CampaignController>.instance.currentStep);
		}

		[Fact]
		public void TheCampaignsStatisticsAreSavedWithTheGame()
		{
			ReadyGame(campaign: "Founder");
			MoveCamera(false);
			// The loaded game is built as a separate scene from the quicksave path, so everything
			// from here on is read from that scene.
			string path = SavegameTests.Quicksave();
			GameScene loaded = GameSceneFixture.BuildScene();
			loaded.LoadGame(path);
			// If the load fails, the message lists every line that does not start with "Log",
			// which are the errors and warnings.
			Assert.True(loaded.RunUntilWorldReady(), string.Join("\n", loaded.log.FindAll(line => !line.StartsWith("Log"))));
			// The keyboard move made before saving still counts: a zoom completes the first step.
			MoveCamera(true);
			loaded.RunDays(1);
			Assert.Contains(Step(2, "Found your headquarters."), loaded.log);
		}

		[Fact]
		public void TheLabelsStepCompletesOnlyWhenTheMapsLabelsAreCycledTheAskedNumberOfTimes()
		{
			GameScene scene = ReadyGame(campaign: "Labels");
			Transform labels = GameObject.Find("MapObjectLabels").transform;
			// Two cycles leave the step open, as the non-null currentStep shows after a day; the
			// third cycle completes it and ends the campaign.
			Click(labels, "CycleMode");
			Click(labels, "CycleMode");
			scene.RunDays(1);
			Assert.NotNull(ManagerBehaviour<Campaign.CampaignController>.instance.currentStep);
			Click(labels, "CycleMode");
			scene.RunDays(1);
			Assert.Contains("Log: Campaign 'Labels' finished.", scene.log);
		}

		[Fact]
		public void BuildingResearchAndTransportObjectivesCountOnlyWhatTheyAskFor()
		{
			ReadyGame();
			Building hq = BuildingTests.PlaceHeadquarters();
			Building harvester = BuildingTests.PlaceHarvester(hq.region);
			// These statistics are never filled, so the building and research objectives below
			// have to read the live world and tech tree to get their counts.
			var statistics = new Campaign.CampaignStatistics();
			var twoHarvesters = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveBuildBuilding>();
			twoHarvesters.building = GameData.instance.GetAsset<Building>("Harvester");
			twoHarvesters.amount = 2;
			// Only one harvester is standing, so the count reads "1/2" and the objective stays
			// open.
			twoHarvesters.CheckCompleted(statistics);
			Assert.False(twoHarvesters.isCompleted);
			Assert.Equal("1/2", twoHarvesters.progressString);

			var list = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveBuildBuildingsList>();
			list.buildings = new System.Collections.Generic.List<Building> { GameData.instance.GetAsset<Building>("Warehouse"), twoHarvesters.building };
			// With buildAll off, a single listed building is enough, and the harvester covers
			// that; with buildAll on, the missing warehouse keeps the list open.
			list.CheckCompleted(statistics);
			Assert.True(list.isCompleted);
			list.buildAll = true;
			list.CheckCompleted(statistics);
			Assert.False(list.isCompleted);

			var research = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveBeginResearchTechnologies>();
			research.unlocks.Add(Resources.Load<TechTreeUnlock>("TechTree/Wood"));
			research.unlocks.Add(Resources.Load<TechTreeUnlock>("TechTree/Planks"));
			ProductionTests.Research("Wood");
			// Only Wood has been researched, and the objective needs both of its unlocks, so it
			// stays open until Planks is researched too.
			research.CheckCompleted(statistics);
			Assert.False(research.isCompleted);

			// Products moved by road count for a road objective only.
			var byRail = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveMoveProducts>();
			byRail.byRoads = false;
			byRail.amount = 5;
			// The copy keeps the amount of 5, so the two objectives differ only in which networks
			// they count.
			var byRoad = Object.Instantiate(byRail);
			byRoad.byRoads = true;
			byRoad.byRail = false;
			// One completed request of 5 over the road network fills the road objective exactly,
			// giving "5/5", and adds nothing to the rail count.
			statistics.OnTransportRequestCompleted(new TransportRequest(harvester, hq, ConnectivityNetworks.Road, null, 5));
			byRoad.CheckCompleted(statistics);
			byRail.CheckCompleted(statistics);
			Assert.False(byRail.isCompleted);
			Assert.True(byRoad.isCompleted);
			Assert.Equal("5/5", byRoad.progressString);
		}

		[Fact]
		public void AHarvesterModuleSuppliesItsHubOnlyOnceARoadJoinsThem()
		{
			GameScene scene = ReadyGame();
			Region region = BuildingTests.PlaceHeadquarters().region;
			// Free ground round the hub, its module (the two tiles three and four west of it) and the road below them.
			int entrance = BuildingTests.FreeTile(3, r => r == region, t => ProductionTests.ByTrees(t - 2 + 2 * World.Size)) + 1;
			BuildingTests.RunCommand("Gatherers");
			BuildingTests.Entry("Harvester hub").Invoke();
			// The hub sits two rows below the entrance, and the same offset is used again to find
			// it and, after loading, to look it up once more.
			BuildingTests.ClickAt(entrance + 2 * World.Size);
			// Placing the hub starts its module: the next click places the harvester module.
			BuildingTests.ClickAt(entrance - 3 + 2 * World.Size);
			Building hub = ManagerBehaviour<BuildingManager>.instance.GetBuilding(entrance + 2 * World.Size);
			Assert.Single(hub.moduleOwner.modules);

			var harvesters = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveHaveSupplyingHarvesters>();
			harvesters.ownerBuilding = hub.prefab;
			// Fresh statistics are enough here, because this objective counts modules in the world
			// rather than reading the statistics.
			harvesters.CheckCompleted(new Campaign.CampaignStatistics());
			Assert.False(harvesters.isCompleted);
			// The hub gathers its wood through the module, and only once the road carries it.
			ProductionTests.Research("Wood");
			ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood");
			scene.RunDays(2);
			// After two days with wood researched, the hub still holds no wood, because no road
			// yet joins it to its module.
			Assert.Equal(0, hub.storage.Count(wood));
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			// The road runs along the entrance row, from above the module to one tile east of the
			// hub's column; once it is in place, the objective counts the hub's one module as
			// supplying.
			NetworksTests.Drag(entrance - 3, entrance + 1);
			harvesters.CheckCompleted(new Campaign.CampaignStatistics());
			Assert.True(harvesters.isCompleted);
			Assert.Equal("1/1", harvesters.progressString);
			scene.RunDays(2);
			Assert.True(hub.storage.Count(wood) > 0);
			// The module's harvester is the reserver of its own node, which shows that the module
			// is the one gathering there.
			Assert.Same(hub.moduleOwner.modules[0].building.harvester, hub.moduleOwner.modules[0].building.harvester.node.reserver);
			// The rivals build wood's first origin, the plain harvester, not the hub, which gathers nothing until a road joins its module.
			Assert.Equal("Harvester", RecipeDatabase.instance.GetOriginsOfProduct(wood)[0].buildingName);
			// A loaded game's hub still has its module.
			string path = SavegameTests.Quicksave();
			GameScene loaded = GameSceneFixture.BuildScene();
			loaded.LoadGame(path);
			Assert.True(loaded.RunUntilWorldReady());
			Assert.Single(ManagerBehaviour<BuildingManager>.instance.GetBuilding(entrance + 2 * World.Size).moduleOwner.modules);
		}

		[Fact]
		public void ACameraObjectiveCompletesOnlyForTheInputItAsksFor()
		{
			var statistics = new Campaign.CampaignStatistics();
			var keyboard = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveCameraManipulation>();
			keyboard.withKeyboard = true;
			statistics.cameraManipulationsDoneWithMouse.Add(keyboard.manipulationType);
			keyboard.CheckCompleted(statistics);
			Assert.False(keyboard.isCompleted);

			statistics.cameraManipulationsDoneWithKeyboard.Add(keyboard.manipulationType);
			keyboard.CheckCompleted(statistics);
			Assert.True(keyboard.isCompleted);
		}

		[Fact]
		public void ContractEventAndHarvesterObjectivesCountOnlyWhatTheyAskFor()
		{
			GameScene scene = ReadyGame(campaign: "Founder");
			// Frames run until every settlement's building queue is empty, so the contract target
			// depots the towns are still building are in place before one is picked.
			while (ManagerBehaviour<SettlementManager>.instance.settlements.Any(s => s.buildingQueue.pendingRequestCount > 0))
			{
				EngineLoop.RunFrame();
			}

			Campaign.CampaignStatistics statistics = ManagerBehaviour<Campaign.CampaignController>.instance.statistics;
			SettlementBase town = ManagerBehaviour<SettlementManager>.instance.settlements.First(s => s.buildings.contractTarget);
			IProductStorage depot = town.buildings.contractTarget.storage;
			var contracts = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveCompleteDeliveryContract>();
			// A growth contract delivered is no delivery contract.
			town.advancement.StartAdvancement(Player.localPlayer);
			AdvancementContract growth = town.advancement.contracts.Single();
			depot.Put(growth.product, growth.amount, Player.localPlayer);
			Assert.True(growth.completed);
			contracts.CheckCompleted(statistics);
			Assert.False(contracts.isCompleted);
			ProductDefinition wood = Resources.Load<ProductDefinition>("Products/Wood");
			// A delivery contract only counts once it is offered, accepted by the player, and
			// delivered in full to the town's depot.
			Assert.True(town.contracts.OfferNewContract(wood));
			Contract delivery = town.contracts.currentContract;
			Player.localPlayer.contracts.AcceptContract(delivery);
			depot.Put(wood, delivery.amount, Player.localPlayer);
			contracts.CheckCompleted(statistics);
			Assert.True(contracts.isCompleted);

			var events = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveCompleteDynamicEvents>();
			// Triggering the event does not complete it; completing it needs its own condition,
			// which here is the Planks chain being unlocked, followed by a day for the event to
			// register it.
			Assert.True(ManagerBehaviour<WorldEventManager>.instance.TriggerDynamicEvent("Invest in the Sciences", Player.localPlayer.worldEvents));
			events.CheckCompleted(statistics);
			Assert.False(events.isCompleted);
			Player.localPlayer.techTree.UnlockChain(Resources.Load<TechTreeUnlock>("TechTree/Planks"));
			scene.RunDays(1);
			events.CheckCompleted(statistics);
			Assert.True(events.isCompleted);

			// No owner asked for: met; the player's headquarters has no harvester modules.
			var harvesters = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveHaveSupplyingHarvesters>();
			// With no owner building set, the count needs nothing, so the objective is met even
			// against live statistics.
			harvesters.CheckCompleted(statistics);
			Assert.True(harvesters.isCompleted);
			harvesters.ownerBuilding = BuildingTests.PlaceHeadquarters().prefab;
			harvesters.CheckCompleted(statistics);
			Assert.False(harvesters.isCompleted);
			Assert.Equal("0/1", harvesters.progressString);
		}
	}
}
