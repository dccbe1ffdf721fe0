namespace BelnoTor
{
	/// <summary>
	/// What an AI player's tick did: nothing when no turn was due, else whether its turn goes on.
	/// </summary>
	public enum AiPlayerTurnResult
	{
		IDLE,
		RUNNING,
		FINISHED
	}
}
