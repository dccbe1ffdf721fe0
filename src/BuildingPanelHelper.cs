namespace BelnoTor
{
	public static class BuildingPanelHelper
	{
		/// <summary>
		/// Opens the building's panel at the given module, or at its default one when null.
		/// </summary>
		public static void OpenBuildingPanel(Building building, BuildingPanelModule module = null)
		{
			OpenContextBasedUIOnClick open = building.GetComponent<OpenContextBasedUIOnClick>();
			if (open == null)
			{
				return;
			}
			open.selectedModule = module;
			open.Open();
		}
	}
}
