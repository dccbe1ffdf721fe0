namespace BelnoTor
{
	/// <summary>
	/// Where the scheduling strategy stands: whose turn is next.
	/// </summary>
	[SavegameSpecialSerialized]
	public class AiSchedulingStrategyState
	{
		[SavegameSerialized] public int nextPlayerIndex;

		public void Initialize(ReadOnlyList<AiPlayer> players, AiSchedulingStrategy strategy)
		{
			nextPlayerIndex = 0;
		}
	}
}
