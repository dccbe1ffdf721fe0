namespace BelnoTor
{
	/// <summary>
	/// Component of a building that is told when Building.Create has made and registered the building.
	/// </summary>
	public interface IBuildingCreatedCallbackReceiver
	{
		void OnCreated(Building building);
	}
}
