namespace BelnoTor
{
	/// <summary>
	/// Component of a building prefab that is told before an instance of it is placed at the given tile.
	/// </summary>
	public interface IBuildingWillBeBuiltCallbackReceiver
	{
		void OnWillBeBuilt(IActor owner, Building prefab, int x, int y, Direction rotation);
	}
}
