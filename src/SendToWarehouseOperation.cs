using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Sends products from the building's storage to the closest warehouse of its owner that has
	/// the building in range and that a road joins to it.
	/// </summary>
	public class SendToWarehouseOperation : BuildingBehaviour
	{
		public bool canSend => building.buildingOwner != null && FindClosestWarehouse() != null;

		/// <summary>
		/// Whether the closest warehouse has room for the amount of the product.
		/// </summary>
		public bool CanSend(ProductDefinition product, int amount)
		{
			Warehouse warehouse = FindClosestWarehouse();
			return warehouse != null && warehouse.storage != null && warehouse.storage.FreeSpace(product) >= amount;
		}

		/// <summary>
		/// Moves as much of the product as the closest warehouse has room for.
		/// </summary>
		public void Send(ProductDefinition product)
		{
			Warehouse warehouse = FindClosestWarehouse();
			if (warehouse == null || warehouse.storage == null || storage == null)
			{
				return;
			}

			IActor owner = building.buildingOwner;
			int amount = Mathf.Min(storage.Count(product), warehouse.storage.FreeSpace(product));
			if (amount > 0)
			{
				int moved = storage.Pull(product, amount, owner);
				warehouse.storage.Put(product, moved, owner);
				// Sent products go by road: one joins the two.
				ManagerBehaviour<Campaign.CampaignController>.instance.statistics.OnTransportRequestCompleted(new TransportRequest(building, warehouse.building, ConnectivityNetworks.Road, product, moved));
			}
		}

		private Warehouse FindClosestWarehouse()
		{
			Warehouse closest = null;
			int closestDistance = int.MaxValue;
			foreach (Building other in building.buildingOwner.buildings)
			{
				Warehouse warehouse = other != building ? other.GetComponent<Warehouse>() : null;
				if (warehouse == null || !warehouse.IsWithinRange(building.tile) || !transport.HasPath(other.logistics, ConnectivityNetworks.Road))
				{
					continue;
				}

				int distance = Tile.DistanceSq(building.tile, other.tile);
				if (distance < closestDistance)
				{
					closest = warehouse;
					closestDistance = distance;
				}
			}

			return closest;
		}
	}
}
