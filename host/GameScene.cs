using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SVGImporter;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace BelnoTor.Host
{
	/// <summary>
	/// What the engine does when the game scene loads: the scene's GameObjects with the managers and
	/// WorldInitializer, their settings from data/Scene, the base game module from data/Modules.
	/// </summary>
	public class GameScene
	{
		public const string BaseModulePath = "Modules/Base";
		private const int MaxFramesToWorldReady = 100000;

		/// <summary>The managers of the game scene, in the order the scene holds them.</summary>
		public static readonly Type[] ManagerTypes =
		{
			typeof(EventDispatcher), typeof(GameModuleRepository), typeof(GameParametersManager), typeof(LocalizedTextTable),
			typeof(World), typeof(ActorManager), typeof(BuildingManager), typeof(ConnectivityNetworkManager),
			typeof(RegionManager), typeof(PermitManager), typeof(TimeManager), typeof(SeasonManager),
			typeof(SpeedControls), typeof(TechTreeManager), typeof(MoneyManager), typeof(SettlementManager),
			typeof(AiPlayerManager), typeof(ScenarioManager), typeof(TutorialManager), typeof(AchievementManager),
			typeof(WorldEventManager), typeof(DemolishManager), typeof(TrafficManager), typeof(GlobalMarket),
			typeof(SavegameManager), typeof(MapOverlayManager), typeof(ThemeManager),
			typeof(CameraManager), typeof(InputManager), typeof(SoundManager), typeof(AudioManager),
			typeof(ObjectIconManager), typeof(TextPopupManager), typeof(FullscreenPanelManager),
			typeof(AuctionsManager), typeof(NotificationManager), typeof(PollutionManager), typeof(OverpassManager),
			typeof(WormholeManager), typeof(EndGameManager), typeof(HelpManager),
			typeof(Campaign.CampaignController), typeof(AutosaveManager), typeof(QuicksaveManager), typeof(EscapeControl),
			typeof(CullManager), typeof(CustomUpdateManager), typeof(StaticBatching), typeof(AnalyticsManager),
			typeof(AdvancedPooledEntityManager<StorageReservationHandle, StorageReservation>), typeof(TooltipManager),
		};

		/// <summary>Prefabs of data/ that the game scene holds a copy of (the players the game finds in the scene).</summary>
		public static readonly string[] SceneObjects = { "Players/Human", "Players/State" };

		public GameObject managers { get; private set; }
		public SpeedControlsViewModel speedControlsUi { get; private set; }
		public TMPro.TMP_Dropdown languageChoice { get; private set; }
		public GameModule module { get; private set; }
		public readonly List<string> log = new List<string>();
		private bool worldReadyEventReceived;

		/// <summary>
		/// Builds the scene's managers (inactive while their settings are read, as a scene's objects
		/// are deserialized before Awake), and the base module.
		/// </summary>
		public static GameScene Build()
		{
			var scene = new GameScene();
			Application.logMessageReceived += (condition, stackTrace, type) => scene.log.Add(type + ": " + condition);
			scene.module = Resources.Load<GameModule>(BaseModulePath);
			if (!scene.module)
			{
				throw new FileNotFoundException("The base game module is missing: " + System.IO.Path.Combine(Application.dataPath, BaseModulePath + ".json"));
			}

			scene.managers = new GameObject("Managers");
			scene.managers.SetActive(false);
			foreach (Type type in ManagerTypes)
			{
				AddWithSettings(scene.managers, type);
			}

			GameModuleRepository repository = scene.managers.GetComponent<GameModuleRepository>();
			repository.defaultModule = scene.module;
			repository.modules.Add(scene.module);
			// The scene's post-processing volumes that the seasons blend between.
			SeasonManager seasons = scene.managers.GetComponent<SeasonManager>();
			seasons.seasonVolumeCurrent = new GameObject("SeasonVolumeCurrent").AddComponent<PostProcessVolume>();
			seasons.seasonVolumeLast = new GameObject("SeasonVolumeLast").AddComponent<PostProcessVolume>();
			// The main menu has made the module current before the game scene loads.
			repository.SetModule(scene.module);
			scene.managers.SetActive(true);
			foreach (string path in SceneObjects)
			{
				GameObject prefab = Resources.Load<GameObject>(path);
				if (!prefab)
				{
					throw new FileNotFoundException("A scene object is missing: " + path);
				}

				UnityEngine.Object.Instantiate(prefab).name = prefab.name;
			}

			scene.speedControlsUi = CreateSpeedControlsUi(scene.managers.GetComponent<SpeedControls>());
			BuildingUi.Create(scene.managers);
			NetworksUi.Create();
			BlueprintsUi.Create();
			ProductionUi.Build();
			EconomyUi.Build();
			scene.languageChoice = LocalizationUi.Build(scene.managers);
			SavegameUi.Build(scene.managers);
			ScenarioUi.Build();
			AiUi.Build();
			TutorialUi.Build(scene.managers, scene.speedControlsUi);
			NotificationsUi.Build();
			CampaignUi.Build(scene.managers);
			SettlementsUi.Build();
			SceneLoading.Opened(scene);
			return scene;
		}

		/// <summary>Adds a component of the scene with its settings from data/Scene/TYPE.json, if there are any.</summary>
		public static Component AddWithSettings(GameObject gameObject, Type type)
		{
			Component component = gameObject.AddComponent(type);
			string settings = System.IO.Path.Combine(Application.dataPath, "Scene", type.Name + ".json");
			if (File.Exists(settings))
			{
				JsonUtility.FromJsonOverwrite(File.ReadAllText(settings), component);
			}

			return component;
		}

		/// <summary>The speed buttons of the game's UI: one per speed level, and the pause button.</summary>
		private static SpeedControlsViewModel CreateSpeedControlsUi(SpeedControls speedControls)
		{
			var ui = new GameObject("SpeedControls");
			ui.SetActive(false);
			SpeedControlsViewModel viewModel = ui.AddComponent<SpeedControlsViewModel>();
			viewModel.activeColor = Color.white;
			viewModel.normalColor = Color.black;
			for (int level = 0; level < speedControls.speeds.Length; level++)
			{
				int speed = level;
				var button = new GameObject("Speed" + level, typeof(SVGImage), typeof(UnityEngine.UI.Button));
				button.transform.SetParent(ui.transform, false);
				button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => viewModel.SetLevel(speed));
			}

			var pause = new GameObject("Pause", typeof(UnityEngine.UI.Button));
			pause.transform.SetParent(ui.transform, false);
			pause.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => viewModel.SetLevel(-1));
			viewModel.pauseButton = pause.AddComponent<LoopAnimationController>();
			ui.SetActive(true);
			return viewModel;
		}

		/// <summary>World parameters of data/NewGame/World.json with the given seed, size and rival count.</summary>
		public WorldParameters CreateWorldParameters(int seed, int size, int aiCount)
		{
			var parameters = new WorldParameters();
			JsonUtility.FromJsonOverwrite(File.ReadAllText(System.IO.Path.Combine(Application.dataPath, "NewGame", "World.json")), parameters);
			parameters.seed = seed;
			parameters.size = size;
			parameters.aiCount = aiCount;
			return parameters;
		}

		/// <summary>The difficulty of data/NewGame/Difficulty/NAME.json.</summary>
		public static DifficultyParameters LoadDifficulty(string name)
		{
			string file = System.IO.Path.Combine(Application.dataPath, "NewGame", "Difficulty", name + ".json");
			if (!File.Exists(file))
			{
				throw new ArgumentException("Unknown difficulty '" + name + "'.");
			}

			return JsonUtility.FromJson<DifficultyParameters>(File.ReadAllText(file));
		}

		/// <summary>
		/// Stages a new game as the new game screen does, then starts the scene's WorldInitializer,
		/// which picks it up in Awake.
		/// </summary>
		public void StartNewGame(WorldParameters worldParameters, DifficultyParameters difficulty, WGComposition composition = null)
		{
			WorldStartupParameters.Stage(new WorldStartupParameters.WorldSourceGenerate(module, worldParameters, difficulty, new WGUserSpecification(composition)));
			StartStaged();
		}

		/// <summary>Stages the savegame file as the game's load screen does, then starts the scene.</summary>
		public void LoadGame(string path)
		{
			WorldStartupParameters.Stage(new WorldStartupParameters.WorldSourceLoad(path));
			StartStaged();
		}

		/// <summary>Starts the scene's WorldInitializer, which picks up what was staged in Awake.</summary>
		public void StartStaged()
		{
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<WorldReadyEvent>(this, e => worldReadyEventReceived = true);
			managers.AddComponent<WorldInitializer>();
		}

		/// <summary>
		/// Runs frames until the world has told everything that it is ready (the WorldReadyEvent);
		/// false when generation failed or never finished.
		/// </summary>
		public bool RunUntilWorldReady()
		{
			World world = ManagerBehaviour<World>.instance;
			for (int frame = 0; frame < MaxFramesToWorldReady && !worldReadyEventReceived; frame++)
			{
				if (world.generationResult != null && !world.generationResult.successful)
				{
					return false;
				}

				EngineLoop.RunFrame();
			}

			return worldReadyEventReceived;
		}

		/// <summary>Runs frames until the given number of in-game days has passed, or the game has ended and its end popup paused it.</summary>
		public void RunDays(int days)
		{
			TimeManager time = ManagerBehaviour<TimeManager>.instance;
			int passed = 0;
			Action<GameDate> onDay = date => passed++;
			time.onDayStart += onDay;
			try
			{
				while (passed < days && !(ManagerBehaviour<EndGameManager>.instance.gameEnded && Time.timeScale == 0f))
				{
					EngineLoop.RunFrame();
				}
			}
			finally
			{
				time.onDayStart -= onDay;
			}
		}

		/// <summary>Map size, regions, settlements, resource nodes and players with their money.</summary>
		public string Summary()
		{
			World world = ManagerBehaviour<World>.instance;
			var lines = new List<string>
			{
				"Map: " + world.size + "x" + world.size + " tiles",
				"Date: " + ManagerBehaviour<TimeManager>.instance.today,
				"Regions: " + RegionManager.instance.regionCount,
				"Settlements: " + UnityEngine.Object.FindObjectsOfType<SettlementBase>().Length,
				"Resource nodes: " + UnityEngine.Object.FindObjectsOfType<ResourceNode>().Length,
			};
			var players = new List<IActor> { Player.localPlayer, State.instance };
			players.AddRange(ManagerBehaviour<AiPlayerManager>.instance.aiPlayers);
			foreach (IActor actor in players)
			{
				string name = actor is State ? "the state" : actor.actorName;
				lines.Add("Player: " + name + ", money " + ManagerBehaviour<MoneyManager>.instance.GetBalance(actor.money)
					+ (actor is State ? "" : ", buildings: " + string.Join(", ", actor.buildings.Select(b => b.buildingName))));
			}

			return string.Join(Environment.NewLine, lines);
		}
	}
}
