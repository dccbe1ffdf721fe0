namespace BelnoTor
{
	/// <summary>
	/// Direct networks link the four side neighbours of a tile, diagonal ones all eight.
	/// </summary>
	public enum ConnectivityMode
	{
		Direct,
		Diagonal
	}
}
