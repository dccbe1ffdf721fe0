using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Keeps the roads the state laid to connect the regions and the map borders; their tiles are
	/// important and must stay.
	/// </summary>
	public class StatePathfinder : MonoBehaviour
	{
		private readonly HashSet<int> _importantTiles = new HashSet<int>();

		public void AddConnection(IEnumerable<int> tiles)
		{
			_importantTiles.UnionWith(tiles);
		}

		public bool IsImportantTile(int tile)
		{
			return _importantTiles.Contains(tile);
		}
	}
}
