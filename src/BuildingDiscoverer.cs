using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Lets a building find the discoverable buildings of its owner within radius tiles; it tells
	/// when one is found and when one is lost.
	/// </summary>
	public class BuildingDiscoverer : BuildingBehaviour
	{
		public int radius;

		public List<Building> discovered = new List<Building>();

		public event Action<BuildingDiscoverer, IDiscoverable> discoverableRegistered;

		public event Action<BuildingDiscoverer, IDiscoverable> discoverableUnregistered;

		public bool IsWithinRange(int tile)
		{
			return Tile.DistanceSq(base.building.tile, tile) <= this.radius * this.radius;
		}

		/// <summary>
		/// Adds the building when it is discoverable, of the same owner and in range, and drops it otherwise.
		/// </summary>
		public void UpdateDiscoverables(Building other)
		{
			IDiscoverable discoverable = other != null ? other.GetComponent<IDiscoverable>() : null;
			bool isDiscovered = discoverable != null && other != base.building && other.buildingOwner == base.building.buildingOwner && this.IsWithinRange(other.tile);
			bool wasDiscovered = this.discovered.Remove(other);
			if (isDiscovered)
			{
				this.discovered.Add(other);
			}

			if (isDiscovered && !wasDiscovered)
			{
				this.discoverableRegistered?.Invoke(this, discoverable);
			}
			else if (wasDiscovered && !isDiscovered && discoverable != null)
			{
				this.discoverableUnregistered?.Invoke(this, discoverable);
			}
		}

		private void Start()
		{
			BuildingManager buildingManager = ManagerBehaviour<BuildingManager>.instance;
			foreach (Building other in buildingManager.buildingsList.ToArray())
			{
				this.UpdateDiscoverables(other);
			}

			buildingManager.OnBuildingRegistered += this.UpdateDiscoverables;
			buildingManager.OnBuildingDestroyed += this.OnBuildingDestroyed;
		}

		private void OnBuildingDestroyed(Building other)
		{
			if (this.discovered.Remove(other))
			{
				IDiscoverable discoverable = other.GetComponent<IDiscoverable>();
				if (discoverable != null)
				{
					this.discoverableUnregistered?.Invoke(this, discoverable);
				}
			}
		}

		private void OnDestroy()
		{
			BuildingManager buildingManager = ManagerBehaviour<BuildingManager>.instance;
			if (buildingManager)
			{
				buildingManager.OnBuildingRegistered -= this.UpdateDiscoverables;
				buildingManager.OnBuildingDestroyed -= this.OnBuildingDestroyed;
			}
		}
	}
}
