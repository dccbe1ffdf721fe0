namespace BelnoTor
{
	/// <summary>
	/// How a network jumps between two tiles that are not neighbours.
	/// </summary>
	public enum WormholeType
	{
		None,
		BRIDGE,
		TUNNEL,
		PIT
	}
}
