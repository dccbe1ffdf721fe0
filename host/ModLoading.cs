using System;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// What the engine's loading scene does at program start, before the game scene: the Steam
	/// client, the persistent ModLoader with its code, asset and content loaders, the error popup,
	/// then the modding API, the game's asset manifests and the mods of ModLoader.modsPath and the
	/// workshop. Then the main menu that follows it, with its mod manager screen.
	/// </summary>
	public static class ModLoading
	{
		/// <summary>
		/// Loads the mods (from modsPath when given, else the ModLoader's own folder), printing the
		/// status; when loading failed, the error popup shows why.
		/// </summary>
		public static ModLoader Load(Action<string> print, string modsPath = null)
		{
			// The Steam client's manager stays for the whole run, across scene loads.
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("SteamManager").AddComponent<SteamManager>().gameObject);
			var root = new GameObject("ModLoader");
			root.SetActive(false);
			ModLoader loader = root.AddComponent<ModLoader>();
			root.AddComponent<CodeLoader>();
			root.AddComponent<AssetLoader>();
			root.AddComponent<ContentLoader>();
			loader.modsPath = modsPath ?? loader.modsPath;
			// The content's prefabs wait here, inactive, until the game instantiates them.
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			prefabs.transform.SetParent(root.transform, false);
			loader.prefabsFolder = prefabs.transform;
			root.SetActive(true);

			var popup = new GameObject("ErrorPopup");
			popup.SetActive(false);
			ErrorPopupViewModel errorPopup = popup.AddComponent<ErrorPopupViewModel>();
			errorPopup.modLoader = loader;
			AddButton(popup, "Exit").onClick.AddListener(errorPopup.Exit);
			popup.SetActive(true);

			// The base module and its data are there before the mods, so that their content may refer
			// to them; the loading scene's module repository goes with it, the game scene has its own.
			GameModuleRepository modules = new GameObject("GameModuleRepository").AddComponent<GameModuleRepository>();
			modules.defaultModule = Resources.Load<GameModule>(GameScene.BaseModulePath);
			modules.modules.AddRange(Resources.LoadAll<GameModule>("Modules"));
			modules.SetModule(modules.defaultModule);
			LocalizationUi.LoadLanguages();
			ScenarioUi.LoadScenarios();
			loader.InitializeModdingApi();
			loader.LoadAssets();
			foreach (object step in loader.LoadMods((status, progress) => print(status + " (" + Mathf.RoundToInt(progress * 100) + "%)")))
			{
				EngineLoop.RunFrame();
			}

			UnityEngine.Object.DestroyImmediate(modules.gameObject);
			if (errorPopup.visible)
			{
				print("Mod error" + (errorPopup.faultyModKnown ? " in " + errorPopup.modName : "") + " at " + errorPopup.modPath + ": " + errorPopup.error);
			}

			BuildMainMenu();
			return loader;
		}

		/// <summary>
		/// The main menu: its navigation, the game modes screen with the button that opens the mod
		/// manager, the mod manager screen with its back button, and the dialog.
		/// </summary>
		private static void BuildMainMenu()
		{
			var root = new GameObject("MainMenu");
			root.SetActive(false);
			MainMenu menu = root.AddComponent<MainMenu>();
			var navigation = new GameObject("Navigation", typeof(NavigationMenuUI));
			navigation.transform.SetParent(root.transform, false);

			GameObject gameModes = AddChild(root, "GameModes");
			AddButton(gameModes, "Mods").onClick.AddListener(() => menu.NavigateTo(MainMenu.ViewId.MOD_MANAGER));
			GameObject modManagerRoot = AddChild(root, "ModManager");
			modManagerRoot.SetActive(false);
			ModManagerViewModel modManager = modManagerRoot.AddComponent<ModManagerViewModel>();
			modManager._mainNavigation = navigation.GetComponent<NavigationMenuUI>();
			AddButton(modManagerRoot, "Back").onClick.AddListener(modManager.GoBack);
			menu.views.Add(new MainMenu.View { id = MainMenu.ViewId.GAME_MODES, root = gameModes });
			menu.views.Add(new MainMenu.View { id = MainMenu.ViewId.MOD_MANAGER, root = modManagerRoot });

			GameObject dialogRoot = AddChild(root, "Dialog");
			dialogRoot.SetActive(false);
			EasyDialog dialog = dialogRoot.AddComponent<EasyDialog>();
			dialog.titleText = AddChild(dialogRoot, "Title").AddComponent<TextMeshProUGUI>();
			dialog.bodyText = AddChild(dialogRoot, "Body").AddComponent<TextMeshProUGUI>();
			dialog.option1Button = AddButton(dialogRoot, "Option1");
			dialog.option1Text = dialog.option1Button.gameObject.AddComponent<TextMeshProUGUI>();
			dialog.option2Button = AddButton(dialogRoot, "Option2");
			dialog.option2Text = dialog.option2Button.gameObject.AddComponent<TextMeshProUGUI>();
			menu.dialog = dialog;
			NewGameUi.Build(root, menu, gameModes);
			ScenarioUi.BuildMenuScreens(root, menu, gameModes);
			root.SetActive(true);
		}

		internal static GameObject AddChild(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		internal static Button AddButton(GameObject parent, string name)
		{
			return AddChild(parent, name).AddComponent<Button>();
		}
	}
}
