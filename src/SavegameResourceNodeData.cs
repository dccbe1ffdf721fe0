using System;

namespace BelnoTor
{
	/// <summary>
	/// Saved state of one resource node: its tile and amounts.
	/// </summary>
	[Serializable]
	public class SavegameResourceNodeData
	{
		public int index;

		public int remainingResource;

		public int initialResource;

		/// <summary>
		/// Days left until a node being grown can be harvested.
		/// </summary>
		public int spawnTime;
	}
}
