namespace BelnoTor
{
	/// <summary>
	/// The game action of creating a resource node.
	/// </summary>
	public class ResourceBuiltGameAction
	{
		public readonly ResourceNode resourceNode;

		public ResourceBuiltGameAction(ResourceNode resourceNode)
		{
			this.resourceNode = resourceNode;
		}
	}
}
