using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Scores placements: sites near the connection target and with short road paths score best.
	/// Sites farther than maxDistance, or needing more road than maxPathLength, are discarded.
	/// </summary>
	public class PlacementEvaluator : ScriptableObject
	{
		public float maxDistance = 64f;

		public int maxPathLength = 64;

		public BuildingCategory gathererCategory;

		/// <summary>
		/// The building an AI zone's warehouse leaves room for within its range.
		/// </summary>
		public Building factory;

		/// <summary>
		/// Scores what does not depend on paths: the distance to a TILE target. Without a target
		/// every site scores 1. A recipe user that is no gatherer takes no site outside its AI zone's
		/// warehouse's range (the rival's transport links only gatherers from outside), so a warehouse
		/// site with no room for the factory within its range scores 0.
		/// </summary>
		public virtual void EvaluatePlacement(Placement placement, IActor actor, Building prefab, PlacementContext context, List<int> affectedTiles, out PlacementEvaluation evaluation)
		{
			Warehouse warehouse = context.zone != null ? context.zone.lastWarehouse : null;
			if (warehouse != null && prefab.recipeUser != null && !prefab.category.IsInCategory(this.gathererCategory) && !warehouse.IsWithinRange(placement.tile))
			{
				evaluation = new PlacementEvaluation(0f, true);
				return;
			}
			if (context.connectionsTargetType != PlacementConnectionTargetType.TILE || context.connectionsTarget < 0)
			{
				evaluation = new PlacementEvaluation(1f, false);
				return;
			}
			float distance = Mathf.Sqrt(Tile.DistanceSq(placement.tile, context.connectionsTarget));
			Warehouse placed = prefab.GetComponent<Warehouse>();
			bool room = context.zone == null || placed == null || HasFactoryRoom(placement.tile, placed.radius, actor, context, affectedTiles);
			evaluation = new PlacementEvaluation(room ? 1f - Mathf.Clamp01(distance / this.maxDistance) : 0f, distance > this.maxDistance);
		}

		private bool HasFactoryRoom(int tile, int radius, IActor actor, PlacementContext context, List<int> warehouseTiles)
		{
			var footprint = new List<int>();
			Int2 at = Tile.GetCoordinates(tile);
			foreach (int site in TerrainHelper.GetTilesInRadius(at.x, at.y, radius))
			{
				if (!context.region.ContainsTile(site))
				{
					continue;
				}
				for (int rotation = 0; rotation < 4; rotation++)
				{
					footprint.Clear();
					this.factory.topology.GetAffectedTiles(site, (Direction)rotation, footprint);
					if (!footprint.Exists(warehouseTiles.Contains) && this.factory.validator.ValidatePlacement(this.factory, actor, context, site, (Direction)rotation, footprint))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Scores the road the placement needs, e.g. 16 tiles of 64 allowed give 0.75.
		/// </summary>
		public virtual void EvaluatePaths(Placement placement, IActor actor, Building prefab, PlacementContext context, List<int> affectedTiles, out PlacementEvaluation evaluation)
		{
			int length = 0;
			foreach (Path path in placement.paths)
			{
				length += path.tiles.Count;
			}
			evaluation = new PlacementEvaluation(1f - Mathf.Clamp01((float)length / this.maxPathLength), length > this.maxPathLength);
		}

		public virtual void CombineEvaluations(Building prefab, PlacementEvaluation invariantEvaluation, PlacementEvaluation pathEvaluation, out PlacementEvaluation evaluation)
		{
			evaluation = new PlacementEvaluation(invariantEvaluation.score * pathEvaluation.score, invariantEvaluation.discard || pathEvaluation.discard);
		}
	}
}
