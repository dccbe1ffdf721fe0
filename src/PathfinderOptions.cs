using System;

namespace BelnoTor
{
	[Flags]
	public enum PathfinderOptions
	{
		NONE = 0,
		/// <summary>
		/// The pathfinder may be used from several threads at once.
		/// </summary>
		MULTITHREADED = 1 << 0,
		/// <summary>
		/// Only side and diagonal neighbours are followed; extra connections of the graph are ignored.
		/// </summary>
		DISABLE_NON_ADJACENT = 1 << 1
	}
}
