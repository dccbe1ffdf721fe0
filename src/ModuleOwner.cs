using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A building that modules (e.g. fields of a farm) can be built for, up to maxModuleCount
	/// within radius tiles. Modules join it when they are created with it as context.
	/// </summary>
	[SavegameEntityComponent]
	public class ModuleOwner : BuildingBehaviour
	{
		public Building modulePrefab;

		public int maxModuleCount;

		public int radius;

		public List<Module> modules = new List<Module>();

		public int moduleCount
		{
			get
			{
				return this.modules.Count;
			}
		}

		public bool canBuildModules
		{
			get
			{
				return this.modulePrefab != null && this.moduleCount < this.maxModuleCount;
			}
		}

		public bool IsWithinRange(int tile)
		{
			return IsWithinRange(base.building.tile, tile);
		}

		/// <summary>
		/// Whether the tile is within radius of an owner standing on ownerTile.
		/// </summary>
		public bool IsWithinRange(int ownerTile, int tile)
		{
			return Tile.DistanceSq(ownerTile, tile) <= this.radius * this.radius;
		}

		/// <summary>
		/// Starts building a module for this building.
		/// </summary>
		public void StartBuildNode()
		{
			BuildBuildingMode.instance.PrepareAndStart(this.modulePrefab, null, null, base.gameObject);
		}

		/// <summary>
		/// Sent by Building.Create to its context object; a new module joins this owner.
		/// </summary>
		public void OnBuildingCreatedInContext(Building created)
		{
			Module module = created.GetComponent<Module>();
			if (module == null || this.modules.Contains(module))
			{
				return;
			}
			module.moduleOwner = this;
			this.modules.Add(module);
		}
	}
}
