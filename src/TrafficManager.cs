namespace BelnoTor
{
	/// <summary>
	/// Whether vehicles of the running game get in each other's way.
	/// </summary>
	[SavegameManagerObject]
	public class TrafficManager : ManagerBehaviour<TrafficManager>
	{
		[SavegameSerialized]
		private bool _trafficEnabled;

		public bool trafficEnabled => _trafficEnabled;

		/// <summary>
		/// A new game takes the setting from the difficulty; a loaded game keeps its saved one.
		/// </summary>
		public void Initialize(bool isLoadedFromSavegame)
		{
			if (!isLoadedFromSavegame)
			{
				_trafficEnabled = ManagerBehaviour<GameParametersManager>.instance.difficulty.traffic;
			}
		}
	}
}
