namespace BelnoTor
{
	/// <summary>
	/// How money amounts are written; AUTO stands for the player's chosen format.
	/// </summary>
	public enum CurrencyFormat
	{
		AUTO,
		NUMBER,
		SHORT
	}
}
