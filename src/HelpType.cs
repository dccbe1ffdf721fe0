namespace BelnoTor
{
	/// <summary>
	/// Which help cards the game shows: none, only the critical category, or all of them.
	/// </summary>
	public enum HelpType
	{
		None,
		Critical,
		All
	}
}
