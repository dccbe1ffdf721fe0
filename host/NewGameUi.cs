using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The main menu's new game screen (data/NewGame/UI/NewGameScreen: the world and difficulty
	/// options, the heightmap selection) with the menu's module repository, and the host's start
	/// through it: the options of the arguments are chosen on the screen as a player chooses them,
	/// then Play asks for the game scene.
	/// </summary>
	public static class NewGameUi
	{
		public const string ScreenPath = "NewGame/UI/NewGameScreen";

		/// <summary>
		/// Adds the screen to the menu, the game modes screen's button that opens it, and the
		/// MainMenu scene that brings the menu back. The menu stays loaded beside a game.
		/// </summary>
		public static void Build(GameObject root, MainMenu menu, GameObject gameModes)
		{
			UnityEngine.Object.DontDestroyOnLoad(root);
			GameModuleRepository modules = ModLoading.AddChild(root, "GameModuleRepository").AddComponent<GameModuleRepository>();
			modules.defaultModule = Resources.Load<GameModule>(GameScene.BaseModulePath);
			modules.modules.Add(modules.defaultModule);
			modules.SetModule(modules.defaultModule);

			BuildScreen(root, menu, gameModes, "NewGame", MainMenu.ViewId.NEW_GAME, DifficultyScreenViewModel.GameMode.CAREER);
			// From the main menu on, the host builds the scenes that the game asks for.
			SceneManager.sceneBuilder = SceneLoading.Load;
			SceneLoading.Scenes["MainMenu"] = () => CachedManagerBehaviour<MainMenu>.instance.NavigateTo(MainMenu.ViewId.GAME_MODES);
		}

		/// <summary>
		/// A new game screen in that game mode, a menu view with its buttons, and the game modes
		/// screen's button of the same name that opens it.
		/// </summary>
		public static GameObject BuildScreen(GameObject root, MainMenu menu, GameObject gameModes, string name, MainMenu.ViewId id, DifficultyScreenViewModel.GameMode mode)
		{
			GameObject screen = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(ScreenPath), root.transform);
			screen.name = name;
			screen.SetActive(false);
			DifficultyScreenViewModel viewModel = screen.GetComponent<DifficultyScreenViewModel>();
			viewModel.dialog = menu.dialog;
			viewModel.gameMode = mode;
			WorldOptionsUI options = screen.GetComponent<WorldOptionsUI>();
			ModLoading.AddButton(screen, "Play").onClick.AddListener(viewModel.Play);
			ModLoading.AddButton(screen, "Next").onClick.AddListener(options.NextCategory);
			ModLoading.AddButton(screen, "Previous").onClick.AddListener(options.PreviousCategory);
			ModLoading.AddButton(screen, "Back").onClick.AddListener(() => menu.NavigateTo(MainMenu.ViewId.GAME_MODES));
			ModLoading.AddButton(gameModes, name).onClick.AddListener(() => menu.NavigateTo(id));
			menu.views.Add(new MainMenu.View { id = id, root = screen });
			return screen;
		}

		/// <summary>
		/// Opens the new game screen, picks the seed, map size, rival count, the assistant if asked and
		/// the difficulty preset there and presses Play; the game scene is built at the end of that
		/// frame. Null, with the reason, when the screen offers no such value.
		/// </summary>
		public static GameScene StartNewGame(int seed, int size, int aiCount, string difficulty, out string error, bool assistant = false)
		{
			MainMenu menu = CachedManagerBehaviour<MainMenu>.instance;
			menu.views.First(view => view.id == MainMenu.ViewId.GAME_MODES).root.transform.Find("NewGame").GetComponent<Button>().onClick.Invoke();
			GameObject screen = menu.views.First(view => view.id == MainMenu.ViewId.NEW_GAME).root;
			EngineLoop.RunFrame();
			error = null;
			if (!Choose(screen, "Map size", size.ToString(), ref error) || !Choose(screen, "Rivals", aiCount + " rivals", ref error) || assistant && !Choose(screen, "Assistant", "On", ref error))
			{
				return null;
			}

			Enter(screen, "Seed", seed.ToString());
			Press(screen, "Next");
			if (!Choose(screen, "Preset", difficulty, ref error))
			{
				return null;
			}

			EngineLoop.RunFrames(2);
			GameScene before = SceneLoading.gameScene;
			Press(screen, "Play");
			EngineLoop.RunFrame();
			bool started = SceneLoading.gameScene != before;
			error = started ? null : menu.dialog.bodyText.text;
			return started ? SceneLoading.gameScene : null;
		}

		/// <summary>Selects the named value in the dropdown of the option with that label.</summary>
		public static bool Choose(GameObject screen, string label, string value, ref string error)
		{
			TMP_Dropdown dropdown = screen.transform.Find("Options").GetComponentsInChildren<EnumOptionUI>(true).First(ui => ui.label.text == label).selectionControl;
			int index = dropdown.options.FindIndex(option => option.text == value);
			if (index < 0)
			{
				error = label + " '" + value + "' is not offered by the new game screen: " + string.Join(", ", dropdown.options.Select(option => option.text));
				return false;
			}

			dropdown.value = index;
			return true;
		}

		/// <summary>Types the text into the field of the option with that label.</summary>
		public static void Enter(GameObject screen, string label, string text)
		{
			TMP_InputField field = screen.transform.Find("Options").GetComponentsInChildren<StringOptionUI>(true).First(ui => ui.label.text == label).field;
			field.text = text;
			field.onEndEdit.Invoke(text);
		}

		public static void Press(GameObject screen, string button)
		{
			screen.transform.Find(button).GetComponent<Button>().onClick.Invoke();
		}
	}
}
