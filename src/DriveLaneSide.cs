namespace BelnoTor
{
	/// <summary>
	/// The side of the road vehicles drive on.
	/// </summary>
	public enum DriveLaneSide
	{
		RIGHT_HANDED,
		LEFT_HANDED
	}
}
