using System.Collections.Generic;
using System.Linq;

namespace BelnoTor
{
	/// <summary>
	/// A group of resource nodes of one kind around a centre tile, sharing one amount of resource.
	/// A savegame keeps its nodes by their tiles, as the world's resource nodes are saved.
	/// </summary>
	[SavegameSpecialSerialized]
	public class ResourceSite : IMineable
	{
		public ResourceSite(ResourceNode resource)
		{
			this.resource = resource;
		}

		private ResourceSite()
		{
		}

		[field: SavegameSerialized]
		public ResourceNode resource { get; }
		public ProductDefinition product => resource.resourceProduct;
		public RangedInt radius => resource.generation.spawnRadius;

		public List<ResourceNode> nodes { get; } = new List<ResourceNode>();
		[SavegameSerialized]
		public int center = -1;
		public Region region { get; private set; }

		[field: SavegameSerialized]
		public int resourceAmount { get; private set; }

		[SavegameSerialized]
		private int[] _nodeTiles;

		public event ResourceAmountChangedEventHandler resourceAmountChanged;

		/// <summary>
		/// Joins the site to its region; unless the amount was already set, the site's amount
		/// becomes the sum of its nodes' amounts.
		/// </summary>
		public void Initialize(Region region, bool amountSet)
		{
			this.region = region;
			// The nodes' own amounts are summed before they join the site, since a node in a site
			// reports the site's amount.
			if (!amountSet)
			{
				int amount = 0;
				foreach (ResourceNode node in nodes)
				{
					amount += node.resourceAmount;
				}

				resourceAmount = amount;
			}

			foreach (ResourceNode node in nodes)
			{
				node.resourceSite = this;
			}

			resourceAmountChanged?.Invoke(this, resourceAmount);
		}

		private void OnSavegameSerialize()
		{
			_nodeTiles = nodes.Select(node => Tile.GetIndex(node.transform.position)).ToArray();
		}

		private void OnSavegameDeserialize()
		{
			nodes.AddRange(_nodeTiles.Select(World.ResourceNodes.GetResource).Where(node => node));
		}

		public void SetAmount(int amount)
		{
			resourceAmount = amount;
			resourceAmountChanged?.Invoke(this, resourceAmount);
		}

		/// <summary>
		/// Takes amount from the site; with infinite resources nothing is used up.
		/// </summary>
		public bool MineResource(int amount)
		{
			if (ManagerBehaviour<GameParametersManager>.instance.difficulty.infiniteResources)
			{
				return true;
			}

			if (resourceAmount < amount)
			{
				return false;
			}

			SetAmount(resourceAmount - amount);
			return true;
		}

		public void RemoveNode(ResourceNode node)
		{
			if (nodes.Remove(node) && node.resourceSite == this)
			{
				node.resourceSite = null;
			}
		}
	}
}
