using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Places resource sites on a pool of candidate tiles: a site takes a random centre from the
	/// pool, puts nodes on the pool tiles within its radius and removes that area from the pool.
	/// The pool is the caller's collection, so tiles the caller removes are no longer used. Draws
	/// come from the world's seeded random, over the pool in ascending tile order, so the same
	/// world gives the same sites whatever order the tiles were added in.
	/// </summary>
	public class ResourceSpawner
	{
		private readonly int _minWaterDepth;
		private readonly int _panic;
		private ICollection<int> _pool = new List<int>();

		public ResourceSpawner(int minWaterDepth, int panic)
		{
			_minWaterDepth = minWaterDepth;
			_panic = panic;
		}

		public void Reset(ICollection<int> validTiles)
		{
			_pool = validTiles;
		}

		/// <summary>
		/// False when no centre with room for a node was found within panic attempts.
		/// </summary>
		public bool PlaceResourceSite(ResourceSite site)
		{
			System.Random random = ManagerBehaviour<World>.instance.deterministicRandom;
			ResourceNodeGeneration generation = site.resource.generation;
			var candidates = new List<int>(_pool);
			candidates.Sort();
			for (int attempt = 0; attempt < _panic && candidates.Count > 0; attempt++)
			{
				int index = random.Next(candidates.Count);
				int center = candidates[index];
				if (!_pool.Contains(center))
				{
					candidates.RemoveAt(index);
					continue;
				}

				if (generation.canSpawnOnWater && World.Water.GetWaterDepth(center) < _minWaterDepth)
				{
					RemoveFromPool(center);
					continue;
				}

				int radius = Mathf.Max(0, random.Next(generation.spawnRadius.min, generation.spawnRadius.max + 1));
				// Density is the share of the free tiles in the radius that get a node, in percent.
				int density = random.Next(generation.minDensity, generation.maxDensity + 1);
				List<int> area = GetPoolTilesInRadius(center, radius);
				foreach (int tile in area)
				{
					if (tile != center && random.Next(100) >= density)
					{
						continue;
					}

					ResourceNode node = ResourceNode.Create(site.resource, tile);
					if (node)
					{
						site.nodes.Add(node);
					}
				}

				foreach (int tile in area)
				{
					RemoveFromPool(tile);
				}

				if (site.nodes.Count > 0)
				{
					site.center = center;
					return true;
				}
			}

			return false;
		}

		private List<int> GetPoolTilesInRadius(int center, int radius)
		{
			var result = new List<int>();
			Tile.GetCoordinates(center, out int cx, out int cy);
			int radiusSq = radius * radius;
			for (int y = cy - radius; y <= cy + radius; y++)
			{
				for (int x = cx - radius; x <= cx + radius; x++)
				{
					if (!Tile.IsValid(x, y) || Tile.DistanceSq(cx, cy, x, y) > radiusSq)
					{
						continue;
					}

					int tile = Tile.GetIndex(x, y);
					if (_pool.Contains(tile))
					{
						result.Add(tile);
					}
				}
			}

			return result;
		}

		private void RemoveFromPool(int tile)
		{
			_pool.Remove(tile);
		}
	}
}
