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
		public static void Build()
		{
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
		}

		private static void AddButton(Component parent, string name, UnityEngine.Events.UnityAction onClick)
		{
			var button = new GameObject(name).AddComponent<Button>();
			button.transform.SetParent(parent.transform, false);
			button.onClick.AddListener(onClick);
		}
	}
}
