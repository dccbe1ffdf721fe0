using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BelnoTor
{
	/// <summary>
	/// Moves between the main menu and the game: stages the new game, loads the game scene, and
	/// brings the menu back.
	/// </summary>
	public class MainMenu : CachedManagerBehaviour<MainMenu>
	{
		/// <summary>
		/// The screens of the menu.
		/// </summary>
		public enum ViewId
		{
			GAME_MODES,
			MOD_MANAGER,
			NEW_GAME,
			NEW_SCENARIO,
			SCENARIOS
		}

		[Serializable]
		public class View
		{
			public ViewId id;
			public GameObject root;
		}

		[Serializable]
		public class DialogTexts
		{
			public string title;
			public string body;
			public string option1;
			public string option2;
		}

		[Serializable]
		public class Dialogs
		{
			public DialogTexts modsChanged = new DialogTexts
			{
				title = "Mods changed",
				body = "The changes to your mods take effect when the game starts again.",
				option1 = "Restart now",
				option2 = "Later"
			};
		}

		public string mainMenuSceneName = "MainMenu";

		public List<View> views = new List<View>();

		public EasyDialog dialog;

		public Dialogs dialogs = new Dialogs();

		public string gameSceneName = "Game";

		/// <summary>
		/// True while the menu is shown rather than a game; a game scene started without the menu's
		/// StartGame (e.g. straight into a game) sets it false.
		/// </summary>
		public bool isActive { get; set; } = true;

		/// <summary>
		/// Shows the screen with that id and hides the others.
		/// </summary>
		public void NavigateTo(ViewId id)
		{
			foreach (View view in views)
			{
				view.root.SetActive(view.id == id);
			}
		}

		/// <summary>
		/// Hides every screen of the menu, e.g. before another scene is loaded over it.
		/// </summary>
		public void Hide()
		{
			foreach (View view in views)
			{
				view.root.SetActive(false);
			}
		}

		/// <summary>
		/// Stages a generated world from the chosen settings for the next StartGame; with the scenario
		/// editor enabled, the world is made to create a scenario in.
		/// </summary>
		public void PrepareGame(GameModule module, WorldParameters parameters, DifficultyParameters difficulty, WGUserSpecification wgUserSpecification, List<KeyValuePair<string, int>> otherOptions, bool scenarioEditorEnabled = false)
		{
			WorldStartupParameters.Stage(new WorldStartupParameters.WorldSourceGenerate(module, parameters, difficulty, wgUserSpecification, otherOptions, null, scenarioEditorEnabled));
		}

		/// <summary>
		/// Loads the game scene, which starts the world staged before.
		/// </summary>
		public void StartGame()
		{
			isActive = false;
			Hide();
			SceneManager.LoadScene(gameSceneName);
		}

		/// <summary>
		/// Leaves the game for the menu at once and then hands the menu to onReturned, if given.
		/// </summary>
		public void ReturnToMainMenuImmediately(Action<MainMenu> onReturned)
		{
			SceneManager.LoadScene(mainMenuSceneName);
			isActive = true;
			onReturned?.Invoke(this);
		}
	}
}
