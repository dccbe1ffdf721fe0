namespace BelnoTor
{
	/// <summary>
	/// What an actor's research allows and costs in building networks, tunnels and bridges.
	/// </summary>
	public interface ITechTreeLogistics
	{
		bool tunnelsAndBridgesUnlocked { get; }

		bool IsNetworkTierUnlocked(ConnectivityNetwork network, int tier);

		double GetNetworkCostMultiplier(ConnectivityNetwork network, int tier);

		double GetWormholeCostMultiplier();
	}
}
