namespace BelnoTor
{
	/// <summary>
	/// What the connection tiles of a placed building must find a road path to.
	/// </summary>
	public enum PlacementConnectionTargetType
	{
		TILE,
		STATE_ROAD
	}
}
