using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The end of the game in the game scene: the end game panel (with its end popup) and the scenario
	/// end panel of data/EndGame, both fullscreen panels that their managers open by name, with the
	/// buttons that the scene's button events call.
	/// </summary>
	public static class ScenarioUi
	{
		public const string ScenariosFolder = "Scenarios/Content";

		public static void Build()
		{
			LoadScenarios();
			var canvas = new GameObject("ScenarioUi");
			FullscreenPanelManager panels = ManagerBehaviour<FullscreenPanelManager>.instance;

			EndGameUI endGame = Object.Instantiate(Resources.Load<EndGameUI>("EndGame/EndGamePanel"), canvas.transform);
			endGame.name = ManagerBehaviour<EndGameManager>.instance.endGamePanelName;
			AddButton(endGame, "KeepPlaying", endGame.KeepPlaying);
			AddButton(endGame, "ReturnToMainMenu", endGame.ReturnToMainMenu);
			EndPopup popup = endGame.GetComponentInChildren<EndPopup>();
			AddButton(popup, "ContinuePlaying", popup.ContinuePlaying);
			endGame.gameObject.SetActive(false);
			panels.panels.Add(endGame.gameObject);

			// The view model stays active to hear of the world and the scenario's end; its panel opens.
			var scenarioEnd = Object.Instantiate(Resources.Load<ScenarioEndPanel.ScenarioEndUIViewModel>("EndGame/ScenarioEndPanel"), canvas.transform);
			GameObject panel = scenarioEnd.transform.Find("ScenarioEnd").gameObject;
			AddButton(panel.transform, "KeepPlaying", scenarioEnd.KeepPlaying);
			AddButton(panel.transform, "ReturnToMainMenu", scenarioEnd.ReturnToMainMenu);
			panel.SetActive(false);
			panels.panels.Add(panel);
			scenarioEnd.scenarioPanel = new GameObject("ScenarioObjectives");
			scenarioEnd.scenarioPanel.transform.SetParent(canvas.transform, false);

			// The scenario editor's export of the scenario being played or edited into the exported scenarios' mod.
			ScenarioExporter exporter = new GameObject("ScenarioExporter").AddComponent<ScenarioExporter>();
			exporter.transform.SetParent(canvas.transform, false);
			AddButton(exporter, "Export", () => exporter.Export(ManagerBehaviour<ScenarioManager>.instance.scenario));

			// The scenario editor's options screen (data/Scenarios/Editor/OptionsScreen), closed until the
			// player opens it; its export writes the scenario that the chosen options describe.
			ScenarioOptionsUI options = Object.Instantiate(Resources.Load<ScenarioOptionsUI>("Scenarios/Editor/OptionsScreen"), canvas.transform);
			options.name = "ScenarioOptions";
			options.gameObject.SetActive(false);
			AddButton(options, "Export", () => exporter.Export(options.CreateScenario()));
			AddButton(canvas.transform, "EditScenario", () => options.gameObject.SetActive(true));
		}

		/// <summary>
		/// The main menu's scenario screens, each opened by the game modes screen's button of its
		/// name: the new game screen in the scenario-create mode (its world is made in the scenario
		/// editor), and the scenario load screen (data/Scenarios/LoadScreen), which lists the
		/// scenarios of the game data when it opens.
		/// </summary>
		public static ScenarioLoadUIViewModel BuildMenuScreens(GameObject menuRoot, MainMenu menu, GameObject gameModes)
		{
			NewGameUi.BuildScreen(menuRoot, menu, gameModes, "NewScenario", MainMenu.ViewId.NEW_SCENARIO, DifficultyScreenViewModel.GameMode.SCENARIO_CREATE);
			GameObject screen = new GameObject("ScenarioLoad");
			screen.SetActive(false);
			screen.transform.SetParent(menuRoot.transform, false);
			ModLoading.AddButton(screen, "Back").onClick.AddListener(() => menu.NavigateTo(MainMenu.ViewId.GAME_MODES));
			ModLoading.AddButton(gameModes, "Scenarios").onClick.AddListener(() => menu.NavigateTo(MainMenu.ViewId.SCENARIOS));
			menu.views.Add(new MainMenu.View { id = MainMenu.ViewId.SCENARIOS, root = screen });
			ScenarioLoadUIViewModel load = Object.Instantiate(Resources.Load<ScenarioLoadUIViewModel>("Scenarios/LoadScreen"), screen.transform);
			load.name = "ScenarioLoadScreen";
			load.dialog = menu.dialog;
			load.scenarioTitle = new GameObject("Title").AddComponent<TMPro.TextMeshProUGUI>();
			load.scenarioInfo = new GameObject("Info").AddComponent<TMPro.TextMeshProUGUI>();
			load.scenarioTitle.transform.SetParent(load.transform, false);
			load.scenarioInfo.transform.SetParent(load.transform, false);
			// Load takes a click only while the selected scenario can be loaded.
			InteractableBinding loadable = AddButton(load, "Load", load.LoadSelectedScenario).gameObject.AddComponent<InteractableBinding>();
			loadable.source = load;
			loadable.path = nameof(ScenarioLoadUIViewModel.canLoadSelectedScenario);
			return load;
		}

		/// <summary>
		/// The base module's scenarios: content files of data/Scenarios/Content for the
		/// ScenarioDefinition content model, once with the base module's data.
		/// </summary>
		public static void LoadScenarios()
		{
			string[] files = Directory.GetFiles(System.IO.Path.Combine(Application.dataPath, ScenariosFolder), "*.json").OrderBy(file => file).ToArray();
			if (GameData.instance.GetAsset<ScenarioDefinition>(System.IO.Path.GetFileNameWithoutExtension(files[0])))
			{
				return;
			}

			ContentLoader content = new GameObject("ScenarioContent").AddComponent<ContentLoader>();
			content.StartLoadingMod();
			foreach (string file in files)
			{
				content.LoadContent(file);
			}

			content.FinishLoadingMod();
		}

		/// <summary>
		/// Starts the scenario of that id as a player does: opens the main menu's scenario load screen,
		/// selects it there and presses Load, which stages its module, world and difficulty and has the
		/// game scene built. Null, with the reason, when there is none or the screen refuses it.
		/// </summary>
		public static GameScene StartScenario(string id, out string error)
		{
			MainMenu menu = CachedManagerBehaviour<MainMenu>.instance;
			menu.views.First(view => view.id == MainMenu.ViewId.GAME_MODES).root.transform.Find("Scenarios").GetComponent<Button>().onClick.Invoke();
			ScenarioLoadUIViewModel load = menu.views.First(view => view.id == MainMenu.ViewId.SCENARIOS).root.GetComponentInChildren<ScenarioLoadUIViewModel>();
			ScenarioLoadUIViewModel.ScenarionUIEntry entry = load.categories.SelectMany(c => c.scenarios).FirstOrDefault(e => e.scenarioDefinition.id == id);
			error = "No scenario named '" + id + "'.";
			if (entry == null)
			{
				return null;
			}

			load.SetSelectedScenario(entry);
			EngineLoop.RunFrame();
			GameScene before = SceneLoading.gameScene;
			load.transform.Find("Load").GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
			EngineLoop.RunFrame();
			bool started = SceneLoading.gameScene != before;
			error = started ? null : entry.isValid ? menu.dialog.bodyText.text : entry.description;
			return started ? SceneLoading.gameScene : null;
		}

		private static Button AddButton(Component parent, string name, UnityEngine.Events.UnityAction onClick)
		{
			var button = new GameObject(name).AddComponent<Button>();
			button.transform.SetParent(parent.transform, false);
			button.onClick.AddListener(onClick);
			return button;
		}
	}

	/// <summary>Keeps its control interactable only while the bound value is true, as the scene's data binding does.</summary>
	public class InteractableBinding : UI.DataBindings.DataBindingLeaf
	{
		protected override void OnValueChanged(object value)
		{
			GetComponent<Selectable>().interactable = true.Equals(value);
		}
	}
}
