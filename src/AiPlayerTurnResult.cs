namespace BelnoTor
{
	/// <summary>
	/// What an AI player's tick did.
	/// </summary>
	public enum AiPlayerTurnResult
	{
		IDLE,
		TURN_TAKEN
	}
}
