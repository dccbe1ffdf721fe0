using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Result of a path search: the tiles from start to target, in order, when one was found.
	/// </summary>
	public class Path
	{
		public bool wasFound;

		public List<int> tiles = new List<int>();

		/// <summary>
		/// Summed step costs along the path.
		/// </summary>
		public int cost;
	}
}
