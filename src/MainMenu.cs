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
		public string mainMenuSceneName = "MainMenu";

		public string gameSceneName = "Game";

		/// <summary>
		/// True while the menu is shown rather than a game.
		/// </summary>
		public bool isActive { get; private set; } = true;

		/// <summary>
		/// Stages a generated world from the chosen settings for the next StartGame.
		/// </summary>
		public void PrepareGame(GameModule module, WorldParameters parameters, DifficultyParameters difficulty, WGUserSpecification wgUserSpecification, List<KeyValuePair<string, int>> otherOptions)
		{
			WorldStartupParameters.Stage(new WorldStartupParameters.WorldSourceGenerate(module, parameters, difficulty, wgUserSpecification, otherOptions));
		}

		/// <summary>
		/// Loads the game scene, which starts the world staged before.
		/// </summary>
		public void StartGame()
		{
			isActive = false;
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
