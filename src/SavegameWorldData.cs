using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The saved world: size, terrain per tile, name, the state of the seeded random generator,
	/// the resource nodes by resource id and the block reasons of every tile.
	/// </summary>
	public class SavegameWorldData
	{
		public int sizeX;
		public int sizeY;
		public byte[] height;
		public byte[] biomes;
		public byte[] water;
		public string worldName;
		public int[] randomState;
		public Dictionary<string, List<SavegameResourceNodeData>> resourceNodes = new Dictionary<string, List<SavegameResourceNodeData>>();
		public BlockReason[] blocked;
	}
}
