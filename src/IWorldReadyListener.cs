namespace BelnoTor
{
	/// <summary>
	/// Called once the world has been generated or loaded and the game can start.
	/// </summary>
	public interface IWorldReadyListener
	{
		void OnWorldBecameReady(bool isLoadedFromSavegame);
	}
}
