using System.Collections.Generic;

namespace BelnoTor
{
	public interface IDemolishableProvider
	{
		/// <summary>
		/// Adds the demolishables on the tile to preAlloc, skipping those already in lookup when one is given.
		/// </summary>
		void GetDemolishables(IActor actor, int tile, List<IDemolishable> preAlloc, HashSet<IDemolishable> lookup);
	}
}
