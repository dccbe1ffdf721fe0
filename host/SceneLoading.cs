using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BelnoTor.Host
{
	/// <summary>
	/// What the engine does when the game asks for a scene (SceneManager.LoadScene): at the end of
	/// the frame the open scene is unloaded and the scene of that name is built, which starts what
	/// the game staged. The game scene is GameScene; other scenes join <see cref="Scenes"/> by name.
	/// </summary>
	public static class SceneLoading
	{
		/// <summary>The scenes the host builds, by the name the game asks for.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
		{
			{ "Game", () => GameScene.Build().StartStaged() },
		};

		/// <summary>The scene open now.</summary>
		public static string activeScene { get; private set; }

		/// <summary>The game scene while it is open, else null.</summary>
		public static GameScene gameScene { get; private set; }

		/// <summary>
		/// Called when the game scene is built: the main menu that started the game stays loaded
		/// beside it, no longer shown (the game goes back through it, e.g. to load a savegame).
		/// </summary>
		public static void Opened(GameScene scene)
		{
			SceneManager.sceneBuilder = Load;
			activeScene = "Game";
			gameScene = scene;
			MainMenu menu = CachedManagerBehaviour<MainMenu>.instance ?? new GameObject("MainMenu").AddComponent<MainMenu>();
			UnityEngine.Object.DontDestroyOnLoad(menu);
			menu.isActive = false;
		}

		internal static void Load(string sceneName)
		{
			activeScene = sceneName;
			gameScene = null;
			if (Scenes.TryGetValue(sceneName, out Action build))
			{
				build();
			}
			else
			{
				Debug.Log("The host builds no scene named " + sceneName + "; only the objects kept across scenes are left.");
			}
		}
	}
}
