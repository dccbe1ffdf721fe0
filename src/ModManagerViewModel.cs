/*
 * Backs the mod manager screen. It mirrors ModLoader's ordered mod list into reusable ModViewModel
 * entries, lets the user move or toggle mods, and tracks whether anything changed. Moving a mod
 * persists every position through ModLoader.SetModOrder and then rebuilds the list. Leaving
 * through GoBack or LoadAssetViewer opens a restart dialog when something changed, because changes
 * only affect the next mod load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.AccessControl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BelnoTor
{
	public class ModManagerViewModel : MonoBehaviour
	{
		/// <summary>
		/// Ordered ModInstance list that SwapMods edits by index; UpdateUI refills it from
		/// ModLoader.
		/// </summary>
		private List<ModInstance> _modModels = new List<ModInstance>();

		public string assetViewerSceneName = "AssetViewer";

		public List<ModViewModel> mods { get; } = new List<ModViewModel>();

		public bool hasAnyMods => mods.Count > 0;

		public ModViewModel selectedMod { get; private set; }

		public bool hasSelectedMod => selectedMod != null;

		public NavigationMenuUI _mainNavigation;
		
		private bool _restartRequired;

		public void ShowDetailsForMod(ModViewModel mod)
		{
			selectedMod = mod;
		}

		public void HideModDetails()
		{
			ShowDetailsForMod(null);
		}

		public void MoveModUp(ModViewModel mod)
		{
			SwapMods(mod, -1);
			UpdateUI();
		}
		
		public void MoveModDown(ModViewModel mod)
		{
			SwapMods(mod, 1);
			UpdateUI();
		}

		public void GoBack()
		{
			OnLeavingModManager(() =>
			{
				MainMenu.instance.NavigateTo(MainMenu.ViewId.GAME_MODES);
			});
		}
		
		/// <summary>
		/// Without changes the callback runs at once. Otherwise the dialog gets RestartApp and the
		/// callback as its two actions.
		/// </summary>
		private void OnLeavingModManager(Action callback)
		{
			if (!_restartRequired)
			{
				callback();
				return;
			}

			var dialog = MainMenu.instance.dialog;
			var dialogConfig = MainMenu.instance.dialogs.modsChanged;
			dialog.Open(dialogConfig.title, dialogConfig.body, dialogConfig.option1,
				dialogConfig.option2, RestartApp, callback);
		}
		
		private void RestartApp()
		{
			// Derives the executable from the data folder path, for example Game_Data becomes
			// Game.exe, then quits this process.
			Process.Start(Application.dataPath.Replace("_Data", ".exe"));
			Application.Quit();
		}
		
		public void LoadAssetViewer()
		{
			OnLeavingModManager(() =>
			{
				MainMenu.instance.Hide();
				SceneManager.LoadScene(assetViewerSceneName);
			});
		}
		
		/// <summary>
		/// Swaps the mod with its neighbour and saves all positions. For example, moving A up in
		/// [B, A, C] gives [A, B, C] and saves A=0, B=1. newIndex stays in range only when callers
		/// respect canMoveUp and canMoveDown, since moving the first mod up would give -1.
		/// </summary>
		private void SwapMods(ModViewModel mod, int moveBy)
		{
			var modModel = mod.modModel;

			var currentIndex = _modModels.IndexOf(modModel);
			var newIndex = currentIndex + moveBy;
			
			_modModels[currentIndex] = _modModels[newIndex];
			_modModels[newIndex] = modModel;
			
			ModLoader.instance.SetModOrder(_modModels);
			_restartRequired = true;
		}

		/// <summary>
		/// View models are reused by index, and new ones are created and subscribed only when the
		/// list grows. Extra view models beyond the current count are left in place.
		/// </summary>
		private void UpdateUI()
		{
			// Reorder mods
			_modModels.Clear();
			ModLoader.instance.GetAllMods(true, _modModels);

			// Just create as many mod view models as needed
			for (int i = 0; i < _modModels.Count; i++)
			{
				var modModel = _modModels[i];

				ModViewModel modViewModel;
				if (i < mods.Count)
				{
					modViewModel = mods[i];
				}
				else
				{
					modViewModel = new ModViewModel();
					modViewModel.enabledChanged += OnModEnabledStateChanged;
					mods.Add(modViewModel);
				}

				modViewModel.SetModel(modModel);
				modViewModel.isFirstMod = i == 0;
				modViewModel.isLastMod = i == _modModels.Count - 1;
			}
		}

		private void OnModEnabledStateChanged(ModViewModel mod, bool isEnabled)
		{
			_restartRequired = true;
		}

		private void Awake()
		{
			// With no ModLoader the list stays empty, so hasAnyMods is false.
			if (!ModLoader.instance)
				return;
			
			UpdateUI();
		}

		private void OnEnable()
		{
			// Each opening starts with no pending restart, and the main navigation is hidden while
			// this screen is active.
			_restartRequired = false;
			_mainNavigation.gameObject.SetActive(false);
		}

		private void OnDisable()
		{
			_mainNavigation.gameObject.SetActive(true);
		}
	}
}
