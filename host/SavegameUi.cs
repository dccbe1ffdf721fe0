using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The game scene's objects for saving and the pause menu: the save animation that quicksaves
	/// and autosaves show, the developers' quicksave key, and the pause menu with its exits, which
	/// Escape opens when nothing else takes the key.
	/// </summary>
	public static class SavegameUi
	{
		public static void Build(GameObject managers)
		{
			var animation = new GameObject("SaveAnimation", typeof(Animator));
			animation.SetActive(false);
			managers.GetComponent<QuicksaveManager>().uiAnimation = animation.GetComponent<Animator>();
			managers.GetComponent<AutosaveManager>().uiAnimation = animation.GetComponent<Animator>();

			DevQuicksave devQuicksave = new GameObject("DevQuicksave").AddComponent<DevQuicksave>();
			devQuicksave.path = SavegameStorage.folder;

			// Built open so that the menu registers itself (Awake), then hidden until Escape.
			var pauseMenu = new GameObject("PauseMenu");
			PauseMenuHelper helper = pauseMenu.AddComponent<PauseMenuHelper>();
			AddButton(pauseMenu, "ExitToMainMenu").onClick.AddListener(helper.ExitToMainMenu);
			AddButton(pauseMenu, "ExitToDesktop").onClick.AddListener(helper.ExitToDesktop);
			pauseMenu.SetActive(false);
			managers.GetComponent<EscapeControl>().RegisterHandler(() =>
			{
				PauseMenuHelper.OpenPauseMenu();
				return true;
			}, int.MinValue);
		}

		private static Button AddButton(GameObject menu, string name)
		{
			var button = new GameObject(name, typeof(Button));
			button.transform.SetParent(menu.transform, false);
			return button.GetComponent<Button>();
		}
	}
}
