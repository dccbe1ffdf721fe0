namespace BelnoTor
{
	/// <summary>
	/// Building that gathers from resource nodes within radius tiles: it holds one node of its
	/// recipe's resource at a time, reserved for it, and mines from it what the recipe makes. A
	/// depleted node is gone, and the next node in range is taken.
	/// </summary>
	public class Harvester : BuildingBehaviour
	{
		public int radius;

		private ResourceNode _node;

		public ResourceNode node => _node;

		/// <summary>
		/// Whether a node of the product is in range; the first free one found is reserved.
		/// </summary>
		public bool HasResource(ProductDefinition product)
		{
			if (!_node || _node.resourceProduct != product)
			{
				_node = null;
				ResourceNode.All.Any(building.tile, radius, candidate =>
				{
					if (candidate.resourceProduct != product || !candidate.canBeHarvested || (candidate.reserved && candidate.reserver != this))
					{
						return false;
					}
					_node = candidate;
					return true;
				});
				_node?.Reserve(this);
			}
			return _node;
		}

		/// <summary>
		/// Mines the amount from the held node and tells that a resource was mined.
		/// </summary>
		public void Harvest(int amount)
		{
			ResourceNode mined = _node;
			mined.MineResource(amount);
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new MineResourceEvent(mined, building.buildingOwner));
		}
	}
}
