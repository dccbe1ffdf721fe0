using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Lets a building find discoverable buildings within radius tiles that belong to other actors.
	/// </summary>
	public class BuildingDiscoverer : BuildingBehaviour
	{
		public int radius;

		public List<Building> discovered = new List<Building>();

		public bool IsWithinRange(int tile)
		{
			return Tile.DistanceSq(base.building.tile, tile) <= this.radius * this.radius;
		}

		/// <summary>
		/// Adds the building when it is discoverable and owned by someone else, and drops it otherwise.
		/// </summary>
		public void UpdateDiscoverables(Building other)
		{
			bool discoverable = other != null && other.GetComponent<IDiscoverable>() != null && other.buildingOwner != base.building.buildingOwner && this.IsWithinRange(other.tile);
			this.discovered.Remove(other);
			if (discoverable)
			{
				this.discovered.Add(other);
			}
		}
	}
}
