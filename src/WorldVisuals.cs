using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// How the terrain is drawn: tiles under buildings are drawn flat.
	/// </summary>
	public class WorldVisuals
	{
		private readonly bool[] _flat;

		public WorldVisuals(int size)
		{
			_flat = new bool[size * size];
		}

		public void SetFlat(IEnumerable<int> tiles, bool flat)
		{
			foreach (int tile in tiles)
			{
				_flat[tile] = flat;
			}
		}

		public bool IsFlat(int tile)
		{
			return _flat[tile];
		}
	}
}
