namespace BelnoTor
{
	/// <summary>
	/// Whether a network tier can be travelled both ways or one way only.
	/// </summary>
	public enum ConnectivityNetworkTierType
	{
		TwoWay,
		OneWay
	}
}
