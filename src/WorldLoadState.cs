namespace BelnoTor
{
	/// <summary>
	/// Progress of a loading step: what is being done and how far it is, from 0 to 1.
	/// </summary>
	public struct WorldLoadState
	{
		public readonly string stateText;
		public readonly float percentage;

		public WorldLoadState(string stateText, float percentage)
		{
			this.stateText = stateText;
			this.percentage = percentage;
		}
	}
}
