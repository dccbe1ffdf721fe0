namespace Blueprints
{
	/// <summary>
	/// Kind of a building saved in a blueprint.
	/// </summary>
	public enum BlueprintBuildingType
	{
		Factory,
		Farm,
		Warehouse,
		Gatherer,
		Other
	}
}
