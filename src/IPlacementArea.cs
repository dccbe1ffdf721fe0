using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Tiles a placement may use, searched outward from its hotspots.
	/// </summary>
	public interface IPlacementArea : IDisposable
	{
		List<int> hotspots { get; }

		bool Contains(int tile, int hotspot);
	}
}
