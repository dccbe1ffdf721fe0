using System.Linq;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// An AI player's building queue, which also knows the AI's headquarters and warehouse. As a
	/// placement decorator it suggests the tiles of the zone a request is meant for.
	/// </summary>
	public class AiPlayerBuildingQueue : ActorBuildingQueue, IPlacementFinderDecorator
	{
		[GameDataObjectProperty(typeof(Building))]
		public Building hqPrefab;

		[GameDataObjectProperty(typeof(Building))]
		public Building warehousePrefab;

		/// <summary>
		/// Queues the headquarters somewhere in the region; once it stands, the region is the
		/// player's.
		/// </summary>
		public void BuildHq(Region region, BuildingQueueRequestHandledDelegate callback = null)
		{
			var context = new PlacementContext
			{
				owner = actor,
				region = region
			};
			RequestBuilding(hqPrefab, context, args =>
			{
				var player = (AiPlayer) actor;
				if (args.building != null && !player.ownedRegions.Contains(region))
				{
					player.AddRegion(region);
				}
				callback?.Invoke(args);
			});
		}

		/// <summary>
		/// Queues a warehouse in the zone, with a road from its entrance to the region's centre, where
		/// the state's roads join the regions.
		/// </summary>
		public void BuildWarehouse(RegionZone zone, BuildingQueueRequestHandledDelegate callback = null)
		{
			var context = new PlacementContext
			{
				owner = actor,
				region = zone.region,
				zone = zone,
				connectionsTarget = zone.region.center
			};
			RequestBuilding(warehousePrefab, context, callback);
		}

		/// <summary>
		/// The rival pays for each building its queue puts down, as the build mode makes the local
		/// player pay; the price is the one the building records, which a demolition refunds.
		/// </summary>
		public override void OnActorAwake(IActor actor)
		{
			base.OnActorAwake(actor);
			requestHandled += args =>
			{
				if (args.building != null)
				{
					MoneyManager moneyManager = ManagerBehaviour<MoneyManager>.instance;
					moneyManager.EasyMoneySend(actor.money, State.instance.money, args.building.paidToBuildAmount,
						moneyManager.buildingConstructionCategory, args.building.transform.position);
				}
			};
		}

		public void GetSuggestedTiles(Building prefab, PlacementContext context, IActor owner, List<int> suggestedTiles)
		{
			context.zone?.GetSuggestedTiles(prefab, context, owner, suggestedTiles);
		}
	}
}
