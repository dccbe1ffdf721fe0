using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The tiles of the networks at a tile whose owner lets the actor demolish them.
	/// </summary>
	public class NetworkDemolishableProvider : IDemolishableProvider
	{
		public void GetDemolishables(IActor actor, int tile, List<IDemolishable> preAlloc, HashSet<IDemolishable> lookup)
		{
			foreach (ConnectivityNetwork network in ManagerBehaviour<ConnectivityNetworkManager>.instance.networkEntities)
			{
				if (network.realityLayer.GetOwner(tile) is Actor owner && owner.CanDemolishNetwork(actor, network, tile))
				{
					preAlloc.Add(new NetworkTileDemolishable(network, tile));
				}
			}
		}
	}
}
