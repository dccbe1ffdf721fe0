namespace BelnoTor
{
	/// <summary>
	/// An asset of the game data, listed under its group and category.
	/// </summary>
	public interface IGameDataObject
	{
		string groupName { get; }

		DataCategory category { get; }
	}
}
