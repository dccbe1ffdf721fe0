namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a module (tab) of a building's panel is opened; userSelected when the
	/// player picked it.
	/// </summary>
	public struct BuildingModuleOpenEvent
	{
		public readonly BuildingPanelViewModel buildingPanel;

		public readonly BuildingPanelModule module;

		public readonly bool userSelected;

		public BuildingModuleOpenEvent(BuildingPanelViewModel buildingPanel, BuildingPanelModule module, bool userSelected)
		{
			this.buildingPanel = buildingPanel;
			this.module = module;
			this.userSelected = userSelected;
		}
	}
}
