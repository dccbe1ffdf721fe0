namespace BelnoTor
{
	/// <summary>
	/// Decides whether a module of the building panel is shown for this building.
	/// </summary>
	public interface IBuildingPanelModuleValidator
	{
		bool IsValidatorForModule(BuildingPanelModule module);

		bool ValidateModule(BuildingPanelModule module);
	}
}
