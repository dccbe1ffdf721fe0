using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Beside the QueryToolUI: its hotkey opens and closes the window, and while the window is open
	/// the building under the pointer is the one whose information it shows.
	/// </summary>
	public class QueryTool : MonoBehaviour
	{
		public InputButton toggleButton;

		private void Update()
		{
			QueryToolUI ui = ManagerBehaviour<QueryToolUI>.instance;
			if (toggleButton != null && InputManager.GetButtonDown(toggleButton))
			{
				ui.Toggle();
			}
			int tile = MousePos.tileIndex;
			if (!ui.active || tile < 0 || !ManagerBehaviour<BuildingManager>.instance.TryGetBuilding(tile, out Building building) || ui.currentContext == building)
			{
				return;
			}
			ui.ShowInfo(new QueryInfo { title = building.buildingName }, null, building);
		}
	}
}
