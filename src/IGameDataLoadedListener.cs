namespace BelnoTor
{
	/// <summary>
	/// Called once all game data has been loaded.
	/// </summary>
	public interface IGameDataLoadedListener
	{
		void OnGameDataLoaded();
	}
}
