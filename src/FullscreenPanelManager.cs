using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Shows one fullscreen panel at a time; panels are found by name among the listed ones.
	/// </summary>
	public class FullscreenPanelManager : ManagerBehaviour<FullscreenPanelManager>
	{
		public List<GameObject> panels = new List<GameObject>();

		private GameObject _openPanel;

		/// <summary>
		/// Closes the panel that is open first; an unknown name is logged and opens nothing.
		/// </summary>
		public void OpenPanel(string panelName)
		{
			GameObject panel = GetPanelGameObject(panelName);
			if (!panel)
			{
				Debug.LogError($"No fullscreen panel named '{panelName}'.");
				return;
			}
			ClosePanel();
			panel.SetActive(true);
			_openPanel = panel;
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new FullscreenPanelOpenEvent(panel));
		}

		public void ClosePanel()
		{
			if (_openPanel)
			{
				_openPanel.SetActive(false);
			}
			_openPanel = null;
		}

		public GameObject GetPanelGameObject(string panelName)
		{
			return panels.Find(p => p && p.name == panelName);
		}
	}
}
