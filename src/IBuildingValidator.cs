namespace BelnoTor
{
	/// <summary>
	/// Registered with the BuildingManager; a building may be built only when every validator
	/// allows it.
	/// </summary>
	public interface IBuildingValidator
	{
		bool CanBuild(Building building);
	}
}
