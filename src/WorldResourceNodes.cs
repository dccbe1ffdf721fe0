namespace BelnoTor
{
	/// <summary>
	/// The resource node on every tile, null where there is none, and a spatial index of them.
	/// </summary>
	public class WorldResourceNodes
	{
		public readonly ResourceNode[] resourceNodes;
		public readonly ISpatialCollection2D<ResourceNode> resourceNodeQuadTree;

		public WorldResourceNodes(int size)
		{
			resourceNodes = new ResourceNode[size * size];
			resourceNodeQuadTree = new SpatialGrid<ResourceNode>(size, node => Tile.GetIndex(node.transform.position));
		}

		public ResourceNode GetResource(int tile)
		{
			return Tile.IsValid(tile) ? resourceNodes[tile] : null;
		}
	}
}
