namespace BelnoTor
{
	/// <summary>
	/// Called after every IWorldReadyListener has been told that the world is ready.
	/// </summary>
	public interface ILateWorldReadyListener
	{
		void OnLateWorldBecameReady(bool isLoadedFromSavegame);
	}
}
