using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The game action of placing a network path over tiles.
	/// </summary>
	public class PathPlacedGameAction
	{
		public readonly List<int> tiles;

		public PathPlacedGameAction(List<int> tiles)
		{
			this.tiles = new List<int>(tiles);
		}
	}
}
