using System;

namespace BelnoTor
{
	/// <summary>
	/// What a tile update recomputes; the NOVISUALS mask leaves out what is only drawn.
	/// </summary>
	[Flags]
	public enum WorldUpdateMask
	{
		NONE = 0,
		TERRAIN = 1 << 0,
		VISUALS = 1 << 1,
		NETWORK_TILE_PLACED = 1 << 2,
		NETWORK_TILE_REMOVED = 1 << 3,

		ALL_NOVISUALS = TERRAIN | NETWORK_TILE_PLACED | NETWORK_TILE_REMOVED,
		ALL = ALL_NOVISUALS | VISUALS
	}
}
