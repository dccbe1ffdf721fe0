using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The demolishable resource node on a tile, for any actor.
	/// </summary>
	public class ResourceNodeDemolishableProvider : IDemolishableProvider
	{
		public void GetDemolishables(IActor actor, int tile, List<IDemolishable> preAlloc, HashSet<IDemolishable> lookup)
		{
			var node = World.ResourceNodes.GetResource(tile) as ResourceNodeDemolishable;
			if (node && (lookup == null || lookup.Add(node)))
			{
				preAlloc.Add(node);
			}
		}
	}
}
