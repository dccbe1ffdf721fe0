using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A candidate site for a building: its tile and rotation, the road paths it needs and its score.
	/// </summary>
	public class Placement
	{
		public int tile;

		public Direction rotation;

		public List<Path> paths = new List<Path>();

		public float score;

		/// <summary>
		/// Order in which the search found it; ties in score go to the lower index.
		/// </summary>
		public int index;

		public Placement()
		{
		}

		public Placement(int tile, Direction rotation, int index)
		{
			this.tile = tile;
			this.rotation = rotation;
			this.index = index;
		}

		/// <summary>
		/// Drops the planned paths; the placement is not used afterwards.
		/// </summary>
		public void Dispose()
		{
			this.paths.Clear();
		}
	}
}
