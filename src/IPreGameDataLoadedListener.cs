namespace BelnoTor
{
	/// <summary>
	/// Called before the IGameDataLoadedListener calls, once all game data has been loaded.
	/// </summary>
	public interface IPreGameDataLoadedListener
	{
		void OnPreGameDataLoaded();
	}
}
