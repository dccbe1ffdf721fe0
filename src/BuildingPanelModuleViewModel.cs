using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// View model of one module (tab) of the building panel; it shows the building of the panel it
	/// is part of.
	/// </summary>
	public class BuildingPanelModuleViewModel : MonoBehaviour
	{
		private BuildingPanelViewModel _buildingPanel;

		public BuildingPanelViewModel buildingPanel
		{
			get
			{
				if (!_buildingPanel)
				{
					_buildingPanel = GetComponentInParent<BuildingPanelViewModel>();
				}
				return _buildingPanel;
			}
		}

		public Building building => buildingPanel ? buildingPanel.building : null;
	}

	/// <summary>
	/// A building panel module showing a component of the building.
	/// </summary>
	public class BuildingPanelModuleViewModel<T> : BuildingPanelModuleViewModel where T : Component
	{
		public T moduleTarget => building ? building.GetComponent<T>() : null;
	}
}
