/*
 * Runs tutorials loaded from Resources, together with the help cards the game shows. A tutorial
 * game is staged on a world composed from its tutorial. Steps are followed by recording the active
 * objective's name frame by frame. Pointer clicks are simulated through the event system, so the
 * tutorial's input filtering applies to them, unlike a direct onClick call. Help card dismissal is
 * kept in PlayerPrefs, so the tests delete that key before and after use.
 */
using System.Collections.Generic;
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class TutorialTests
	{
		/// <summary>A new game with the tutorial of data/Tutorial/NAME, staged as the host's --tutorial stages it.</summary>
		private static GameScene TutorialGame(string name, int seed = 7)
		{
			// Builds a scene, sets the tutorial on the world parameters, and starts the game on
			// the world composition the tutorial asks for. The tutorial therefore starts with its
			// own world whatever the seed.
			GameScene scene = GameSceneFixture.BuildScene();
			WorldParameters world = scene.CreateWorldParameters(seed, 64, 1);
			world.tutorial = Resources.Load<Tutorial>("Tutorial/" + name);
			scene.StartNewGame(world, GameScene.LoadDifficulty("Normal"), TutorialUi.WorldComposition(world.tutorial));
			Assert.True(scene.RunUntilWorldReady());
			return scene;
		}

		private static GameScene ReadyGame()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 1);
			Assert.True(scene.RunUntilWorldReady());
			return scene;
		}

		/// <summary>The names of the steps that run, in order, until the running one is of type T.</summary>
		private static List<string> RunUntilStep<T>()
		{
			TutorialManager manager = ManagerBehaviour<TutorialManager>.instance;
			var seen = new List<string>();
			// Runs up to 2000 frames and stops once the active objective is a T. A name is added
			// only when it differs from the last one added, so a step that lasts many frames
			// appears once. Frames with no objective add nothing, and the T step itself is never
			// added.
			for (int frame = 0; frame < 2000 && !(manager.activeObjective is T); frame++)
			{
				// The condition uses Unity's object-to-bool conversion, so a destroyed objective
				// counts as none.
				string name = manager.activeObjective ? manager.activeObjective.name : null;
				if (name != null && (seen.Count == 0 || seen[seen.Count - 1] != name))
				{
					seen.Add(name);
				}

				EngineLoop.RunFrame();
			}

			Assert.IsType<T>(manager.activeObjective);
			return seen;
		}

		[Fact]
		public void ATutorialRunsItsStepsInOrderAndCompletesAfterTheLast()
		{
			GameScene scene = TutorialGame("Basics");
			TutorialManager manager = ManagerBehaviour<TutorialManager>.instance;
			// In the Basics tutorial, Wait and GrantPlanks run before the click step, and
			// GrantPlanks leaves Planks unlocked.
			Assert.Equal(new[] { "Wait", "GrantPlanks" }, RunUntilStep<ClickGameObjectTutorialObjective>());
			Assert.True(Player.localPlayer.techTree.IsUnlocked(Resources.Load<TechTreeUnlock>("TechTree/Planks")));
			var targets = new List<TutorialObjectiveTarget>();
			GameObject fast = scene.speedControlsUi.transform.Find("Speed2").gameObject;
			// With the Speed2 button inactive, the step offers no target. Once it is active again,
			// the same call yields exactly that button.
			fast.SetActive(false);
			manager.GetTargets((ClickGameObjectTutorialObjective)manager.activeObjective, targets);
			Assert.Empty(targets);
			fast.SetActive(true);
			manager.GetTargets((ClickGameObjectTutorialObjective)manager.activeObjective, targets);
			Assert.Equal(fast, Assert.Single(targets).gameObject);
			BuildingTests.ClickButton(scene.speedControlsUi, "Speed2");
			Assert.Equal(2, ManagerBehaviour<SpeedControls>.instance.level);
			// Clicking the target sets speed 2 without a help card showing at the same time.
			Assert.Null(ManagerBehaviour<HelpManager>.instance.activeInfo);

			EngineLoop.RunFrames(30);
			Assert.IsType<PressButtonTutorialObjective>(manager.activeObjective);
			// Space is held for one frame and released on the next, so the press-button step sees
			// a complete press. After that no step is active and the tutorial's stat reads 1.
			Input.SetKey(KeyCode.Space, true);
			EngineLoop.RunFrame();
			Input.SetKey(KeyCode.Space, false);
			EngineLoop.RunFrame();
			Assert.Null(manager.activeObjective);
			Assert.Equal(1f, manager.tutorial._tutorialStat.value);
		}

		/// <summary>Presses and releases the left button with the pointer over the UI object.</summary>
		private static void Click(GameObject ui)
		{
			// Sets the pointer target directly, holds the left button for one frame and releases
			// it on the next. It then clears the target so later frames do not see the pointer
			// over that object.
			UnityEngine.EventSystems.EventSystem.current.pointerOverGameObject = ui;
			Input.SetMouseButton(0, true);
			EngineLoop.RunFrame();
			Input.SetMouseButton(0, false);
			EngineLoop.RunFrame();
			UnityEngine.EventSystems.EventSystem.current.pointerOverGameObject = null;
		}

		[Fact]
		public void InputOutsideTheStepIsFilteredButWhatIgnoresFilteringGetsThrough()
		{
			GameScene scene = TutorialGame("Basics");
			SpeedControls speed = ManagerBehaviour<SpeedControls>.instance;
			GameObject fast = scene.speedControlsUi.transform.Find("Speed2").gameObject;
			Assert.IsType<WaitTutorialObjective>(ManagerBehaviour<TutorialManager>.instance.activeObjective);
			// During the Wait step, a click on Speed2 is filtered out and the level stays as it
			// was. The Help button and the card's Close button still work.
			Click(fast);
			Assert.NotEqual(2, speed.level);
			Click(scene.speedControlsUi.transform.Find("Help").gameObject);
			GameObject card = GameObject.Find("HelpCard");
			Assert.True(card.activeSelf);
			Click(card.transform.Find("Close").gameObject);
			Assert.False(card.activeSelf);

			RunUntilStep<ClickGameObjectTutorialObjective>();
			// Once the click step targets Speed2, the same simulated click goes through and the
			// tutorial moves on to the press-button step.
			Click(fast);
			Assert.Equal(2, speed.level);
			EngineLoop.RunFrames(30);
			Assert.IsType<PressButtonTutorialObjective>(ManagerBehaviour<TutorialManager>.instance.activeObjective);
		}

		/// <summary>The notifications panel's row of the newest notice.</summary>
		private static Transform NewestNotice()
		{
			Transform panel = GameObject.Find("Notifications").transform;
			// The newest notice is taken to be the last child of the Notifications panel.
			return panel.GetChild(panel.childCount - 1);
		}

		[Fact]
		public void AnEventStepStartsTheEventAndTheNextWaitsUntilThePlayerOpensItsNotice()
		{
			TutorialGame("Events");
			TutorialManager manager = ManagerBehaviour<TutorialManager>.instance;
			var boom = Resources.Load<StaticWorldEventData>("WorldEvents/LumberBoom");
			// The event step starts Lumber Boom for the player, and its notice's text begins with
			// the event's name.
			Assert.Equal(new[] { "TriggerLumberBoom" }, RunUntilStep<WorldEventNotificationOpenedTutorialObjective>());
			Assert.Contains(Player.localPlayer.worldEvents.activeEvents, e => e.data == boom);
			Transform notice = NewestNotice();
			Assert.StartsWith(boom.eventName, notice.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
			// Waiting does not move the step on; only clicking the notice does.
			EngineLoop.RunFrames(30);
			Assert.IsType<WorldEventNotificationOpenedTutorialObjective>(manager.activeObjective);

			notice.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			EngineLoop.RunFrames(30);
			Assert.Null(manager.activeObjective);
			Assert.Equal(1f, manager.tutorial._tutorialStat.value);
		}

		[Fact]
		public void OnItsOwnWorldATutorialForcesATownsGrowthContractOffersAContractAndWaitsForTheBid()
		{
			TutorialGame("Towns");
			TutorialManager manager = ManagerBehaviour<TutorialManager>.instance;
			Assert.Equal(new[] { "ForceGrowth", "OfferWood", "ForceAiBid" }, RunUntilStep<ClickGameObjectTutorialObjective>());
			// The town is found by its name, Greystone, in the tutorial's own world.
			SettlementBase town = ManagerBehaviour<SettlementManager>.instance.settlements.Single(s => s.settlementName == "Greystone");
			// The player holds the town's permit in that world, so the growth contracts are the player's.
			Assert.True(town.advancement.isAdvancing);
			Assert.All(town.advancement.contracts, c => Assert.Contains(c, Player.localPlayer.contracts.activeContracts));
			Contract offer = town.contracts.currentContract;
			Assert.Same(Resources.Load<ProductDefinition>("Products/Wood"), offer.product);
			AuctionUIPanel auctions = ManagerBehaviour<AuctionUIPanel>.instance;
			// Runs frames, at most 2000, until the auction panel opens for the offered contract.
			for (int frame = 0; frame < 2000 && !auctions.panel.activeSelf; frame++)
			{
				EngineLoop.RunFrame();
			}

			Auction auction = ManagerBehaviour<AuctionsManager>.instance.currentAuction;
			Assert.Same(offer, ((ContractAuctionReward)auction.reward).contract);
			EngineLoop.RunFrames(30);
			Assert.IsType<ClickGameObjectTutorialObjective>(manager.activeObjective);
			// The rival's forced bid stands; the player's bid outbids it.
			Assert.Same(ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0], auction.highestBid.bidder);
			BuildingTests.ClickButton(auctions.panel.transform, "Bid");
			Assert.Same(Player.localPlayer, auction.highestBid.bidder);
			EngineLoop.RunFrames(30);
			Assert.Null(manager.activeObjective);
			Assert.Equal(1f, manager.tutorial._tutorialStat.value);
		}

		[Fact]
		public void AHelpCardShowsOnceAndStaysDismissedForTheGameAndForGood()
		{
			GameScene scene = ReadyGame();
			HelpManager help = ManagerBehaviour<HelpManager>.instance;
			HelpInfo speed = Resources.Load<HelpInfo>("Help/GameSpeed");
			// The key is deleted first, so a dismissal left by an earlier run does not hide the
			// card.
			PlayerPrefs.DeleteKey(help.GetInfoKey(speed));
			var shown = new List<HelpInfo>();
			help.onInfoShownEvent += (info, arguments) => shown.Add(info);

			// The first speed change shows the GameSpeed card. After Close, a second change shows
			// nothing new, so the card was shown only once.
			scene.speedControlsUi.SetLevel(1);
			Assert.Same(speed, help.activeInfo);
			GameObject card = GameObject.Find("HelpCard");
			Assert.Equal(speed.info, card.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
			BuildingTests.ClickButton(card.transform, "Close");
			Assert.False(card.activeSelf);
			EngineLoop.RunFrame();
			scene.speedControlsUi.SetLevel(2);
			Assert.Equal(new[] { speed }, shown);

			// Once reloaded from a quicksave, the card still cannot show, so the record that it
			// was shown is kept with the game.
			string path = SavegameTests.Quicksave();
			GameScene loaded = GameSceneFixture.BuildScene();
			loaded.LoadGame(path);
			// If loading fails, every log line that does not start with "Log" is joined into the
			// failure message.
			Assert.True(loaded.RunUntilWorldReady(), string.Join("\n", loaded.log.FindAll(line => !line.StartsWith("Log"))));
			Assert.False(ManagerBehaviour<HelpManager>.instance.CanShow(Resources.Load<HelpInfo>("Help/GameSpeed")));

			// A new game can show the card again. DismissForGood keeps it hidden in every later
			// game, and the key is then deleted so the setting does not carry over into other
			// runs.
			GameScene next = ReadyGame();
			Assert.True(ManagerBehaviour<HelpManager>.instance.CanShow(Resources.Load<HelpInfo>("Help/GameSpeed")));
			BuildingTests.ClickButton(next.speedControlsUi, "Help");
			BuildingTests.ClickButton(GameObject.Find("HelpCard").transform, "DismissForGood");
			next = ReadyGame();
			next.speedControlsUi.SetLevel(1);
			Assert.Null(ManagerBehaviour<HelpManager>.instance.activeInfo);
			PlayerPrefs.DeleteKey(help.GetInfoKey(speed));
		}

		[Fact]
		public void HelpConditionsShowTheirCardOnlyForTheEventTheirFiltersPass()
		{
			ReadyGame();
			HelpManager help = ManagerBehaviour<HelpManager>.instance;
			NotificationManager notifications = ManagerBehaviour<NotificationManager>.instance;
			// A lost auction shows no card, while a won one shows AuctionWon.
			notifications.AddNotification(Resources.Load<NotificationSpecification>("Auctions/Lost"), null, "a permit");
			Assert.Null(help.activeInfo);
			notifications.AddNotification(Resources.Load<NotificationSpecification>("Auctions/Won"), null, "a permit");
			Assert.Same(Resources.Load<HelpInfo>("Help/AuctionWon"), help.activeInfo);
			help.CloseInfo();
			// Opening the notice afterwards shows no card. Opening a world event's notice shows
			// the WorldEvent card.
			NewestNotice().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Assert.Null(help.activeInfo);
			ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(Resources.Load<StaticWorldEventData>("WorldEvents/LumberBoom"), Player.localPlayer.worldEvents);
			NewestNotice().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Assert.Same(Resources.Load<HelpInfo>("Help/WorldEvent"), help.activeInfo);
			help.CloseInfo();

			EventDispatcher events = ManagerBehaviour<EventDispatcher>.instance;
			TechTreeUnlock planks = Resources.Load<TechTreeUnlock>("TechTree/Planks");
			// Selecting the Wood unlock passes no filter, while selecting Planks shows the
			// Research card.
			events.DispatchEvent(new UnlockSelectEvent(Resources.Load<TechTreeUnlock>("TechTree/Wood")));
			Assert.Null(help.activeInfo);
			events.DispatchEvent(new UnlockSelectEvent(planks));
			Assert.Same(Resources.Load<HelpInfo>("Help/Research"), help.activeInfo);
			help.CloseInfo();

			// A pollution event for the state shows nothing; the same event for the local player
			// shows the Pollution card.
			events.DispatchEvent(new PollutionEfficiencyCriticalEvent(State.instance));
			Assert.Null(help.activeInfo);
			events.DispatchEvent(new PollutionEfficiencyCriticalEvent(Player.localPlayer));
			Assert.Same(Resources.Load<HelpInfo>("Help/Pollution"), help.activeInfo);
			help.CloseInfo();
		}
	
		[Fact]
		public void OpeningAWindowOrABuildingsPanelShowsTheirCards()
		{
			BuildingTests.NewGame();
			HelpManager help = ManagerBehaviour<HelpManager>.instance;
			// The first Q opens the query tool and its card. The second Q closes the tool again
			// before the card is closed.
			BuildingTests.PressKey(KeyCode.Q);
			Assert.Same(Resources.Load<HelpInfo>("Help/QueryTool"), help.activeInfo);
			BuildingTests.PressKey(KeyCode.Q);
			help.CloseInfo();

			// Placing a harvester shows no card; clicking the placed harvester shows the Harvester
			// card.
			Building harvester = BuildingTests.PlaceHarvester(BuildingTests.PlaceHeadquarters().region);
			Assert.Null(help.activeInfo);
			BuildingTests.ClickAt(harvester.tile);
			Assert.Same(Resources.Load<HelpInfo>("Help/Harvester"), help.activeInfo);
			help.CloseInfo();

			// The town hall's contracts tab, opened by the game's code, shows nothing; the player's click on its tab the card.
			Settlement town = ManagerBehaviour<SettlementManager>.instance.settlements.OfType<Settlement>().First();
			town.region.regionalBuilding.GetComponent<TownCenter>().OpenBuildingPanelContractsTab();
			EngineLoop.RunFrame();
			Assert.Null(help.activeInfo);
			SettlementTests.ContractsTab(town);
			Assert.Same(Resources.Load<HelpInfo>("Help/ContractsTab"), help.activeInfo);
		}

		[Fact]
		public void APlacePathStepLimitsTheLocalPlayersBuildingToItsPathAndNoOneElsesAndEndsOnceThePathIsBuilt()
		{
			// On its own world, whatever the seed (the host's default here), with the headquarters off the path.
			TutorialGame("Roads", 1);
			TutorialManager manager = ManagerBehaviour<TutorialManager>.instance;
			var step = Assert.IsType<PlacePathTutorialObjective>(manager.activeObjective);
			var restriction = Resources.Load<TutorialPlacementRestriction>("Tutorial/TutorialPlacement");
			Building hq = Resources.Load<Building>("Buildings/Headquarters");
			// Finds a free two-tile spot whose index lies more than 3 * World.Size away from the
			// path's start.
			int offPath = BuildingTests.FreeTile(2, r => true, t => System.Math.Abs(t - step.pathFrom) > 3 * World.Size);
			// The state may place a headquarters anywhere. The local player is refused off the
			// path but allowed at pathFrom + 3.
			Assert.True(restriction.ValidatePlacement(hq, State.instance, null, offPath, default(Direction), null));
			Assert.False(restriction.ValidatePlacement(hq, Player.localPlayer, null, offPath, default(Direction), null));
			Assert.True(restriction.ValidatePlacement(hq, Player.localPlayer, null, step.pathFrom + 3, default(Direction), null));

			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			// Dragging a dirt road from the path's start to its end builds the path, and that
			// completes the tutorial.
			NetworksTests.Drag(step.pathFrom, step.pathTo);
			Assert.Null(manager.activeObjective);
			Assert.Equal(1f, manager.tutorial._tutorialStat.value);
		}
	}
}
