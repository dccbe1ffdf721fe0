using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tries every tile and rotation near the placement's target, nearest first, until one is
	/// found: the tiles the decorators suggest, then the context's region, else the tiles within
	/// searchRadius of the hub or of the connection target. The search runs on the calling thread,
	/// as the restrictions and pools it uses are not thread-safe; a found placement keeps the
	/// finder searching until it is taken or stopped, which a watcher thread then reports as
	/// finished.
	/// </summary>
	public class RegionPlacementFinder : PlacementFinder
	{
		public int searchRadius = 16;

		public override void FindPlacement(Building prefab, PlacementContext context, List<IPlacementFinderDecorator> decorators = null)
		{
			List<int> candidates = this.GetCandidates(prefab, context, decorators);
			base.state = PlacementFinderState.SEARCHING;
			this.Search(prefab, context, candidates);
			if (!base.HasResult())
			{
				base.state = PlacementFinderState.STOPPED_FINISHED;
				return;
			}
			Thread watcher = new Thread(() =>
			{
				while (base.state == PlacementFinderState.SEARCHING && base.HasResult())
				{
					Thread.Sleep(1);
				}
				base.state = PlacementFinderState.STOPPED_FINISHED;
			});
			watcher.IsBackground = true;
			watcher.Start();
		}

		public override void Dispose(Placement placement)
		{
			placement.Dispose();
		}

		private void Search(Building prefab, PlacementContext context, List<int> candidates)
		{
			try
			{
				List<int> affectedTiles = new List<int>();
				int index = 0;
				foreach (int tile in candidates)
				{
					for (int d = 0; d < 4; d++)
					{
						if (base.HasResult())
						{
							return;
						}
						affectedTiles.Clear();
						prefab.topology.GetAffectedTiles(tile, (Direction)d, affectedTiles);
						Placement placement = new Placement(tile, (Direction)d, index++);
						if (!base.TryEnqueueResult(placement, prefab, context, affectedTiles))
						{
							placement.Dispose();
						}
					}
				}
				base.FlushLowScoreResults();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private List<int> GetCandidates(Building prefab, PlacementContext context, List<IPlacementFinderDecorator> decorators)
		{
			List<int> suggested = new List<int>();
			if (decorators != null)
			{
				foreach (IPlacementFinderDecorator decorator in decorators)
				{
					decorator.GetSuggestedTiles(prefab, context, context.owner, suggested);
				}
			}
			int center;
			List<int> area = new List<int>();
			if (context.region != null)
			{
				center = context.region.center;
				foreach (int tile in context.region.tiles)
				{
					area.Add(tile);
				}
			}
			else
			{
				if (context.hub != null)
				{
					center = context.hub.tile;
				}
				else if (context.connectionsTargetType == PlacementConnectionTargetType.TILE && context.connectionsTarget >= 0)
				{
					center = context.connectionsTarget;
				}
				else
				{
					center = Tile.GetIndex(World.Size / 2, World.Size / 2);
				}
				int cx;
				int cy;
				Tile.GetCoordinates(center, out cx, out cy);
				for (int y = cy - this.searchRadius; y <= cy + this.searchRadius; y++)
				{
					for (int x = cx - this.searchRadius; x <= cx + this.searchRadius; x++)
					{
						if (Tile.IsValid(x, y))
						{
							area.Add(Tile.GetIndex(x, y));
						}
					}
				}
			}
			area.Sort((int a, int b) => Tile.DistanceSq(a, center).CompareTo(Tile.DistanceSq(b, center)));
			foreach (int tile in area)
			{
				if (!suggested.Contains(tile))
				{
					suggested.Add(tile);
				}
			}
			return suggested;
		}
	}
}
