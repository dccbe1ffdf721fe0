namespace BelnoTor
{
	/// <summary>
	/// Component of a building that is told once the building has been placed by a player or an actor.
	/// </summary>
	public interface IBuildingBuiltCallbackReceiver
	{
		void OnBuilt(Building building);
	}
}
