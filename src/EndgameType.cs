namespace BelnoTor
{
	/// <summary>
	/// Whether meeting an end-game condition wins or loses the game.
	/// </summary>
	public enum EndgameType
	{
		SUCCESS,
		FAILURE
	}
}
