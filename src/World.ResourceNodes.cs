/*
 * Creates the world's resource nodes for its size in PrepareResourceNodes and exposes them
 * statically through instance.
 */
namespace BelnoTor
{
	public partial class World
	{
		public static WorldResourceNodes ResourceNodes => instance.resourceNodes;

		public WorldResourceNodes resourceNodes { get; private set; }

		partial void PrepareResourceNodes()
		{
			resourceNodes = new WorldResourceNodes(size);
		}
	}
}
