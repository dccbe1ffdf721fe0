namespace BelnoTor
{
	/// <summary>
	/// Called once the world's data is in place, before the world is reported ready.
	/// </summary>
	public interface IWorldPreparedListener
	{
		void OnWorldPrepared(bool isLoadedFromSavegame);
	}
}
