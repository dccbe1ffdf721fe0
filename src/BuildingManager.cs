using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Registry of all placed buildings, and of which building stands on which tile; it hands the
	/// demolish manager the buildings an actor may demolish. Saved after the actors that own
	/// buildings and the networks they connect to.
	/// </summary>
	[SavegameManagerObject(queue = 100)]
	public class BuildingManager : ManagerBehaviour<BuildingManager>, IDemolishableProvider
	{
		[SavegameEntityList]
		public List<Building> buildingsList = new List<Building>();

		private readonly Dictionary<int, Building> _buildingsByTile = new Dictionary<int, Building>();

		private readonly List<IBuildingValidator> _validators = new List<IBuildingValidator>();

		public event Action<Building> OnBuildingRegistered;

		public event Action<Building> OnBuildingDestroyed;

		/// <summary>
		/// Adds the building and marks its footprint tiles as built on.
		/// </summary>
		public void Register(Building building)
		{
			this.buildingsList.Add(building);
			List<int> tiles = ListPool<int>.Get();
			BuildingTopology topology = building.topology;
			if (topology != null)
			{
				topology.GetAffectedTiles(tiles);
			}
			foreach (int tile in tiles)
			{
				this._buildingsByTile[tile] = building;
				World.Block.blocked[tile] |= BlockReason.Building;
			}
			ListPool<int>.Return(tiles);
			Action<Building> action = this.OnBuildingRegistered;
			if (action != null)
			{
				action(building);
			}
		}

		/// <summary>
		/// Removes the building and frees its tiles; OnBuildingDestroyed is raised unless silent.
		/// </summary>
		public void DeRegister(Building building, bool silent)
		{
			if (!this.buildingsList.Remove(building))
			{
				return;
			}
			List<int> tiles = ListPool<int>.Get();
			foreach (KeyValuePair<int, Building> pair in this._buildingsByTile)
			{
				if (pair.Value == building)
				{
					tiles.Add(pair.Key);
				}
			}
			foreach (int tile in tiles)
			{
				this._buildingsByTile.Remove(tile);
				World.Block.blocked[tile] &= ~BlockReason.Building;
			}
			ListPool<int>.Return(tiles);
			if (silent)
			{
				return;
			}
			Action<Building> action = this.OnBuildingDestroyed;
			if (action != null)
			{
				action(building);
			}
		}

		private void Start()
		{
			ManagerBehaviour<DemolishManager>.instance.RegisterProvider(this);
		}

		/// <summary>
		/// The actor's building on the tile, unless its prefab says it cannot be demolished.
		/// </summary>
		public void GetDemolishables(IActor actor, int tile, List<IDemolishable> preAlloc, HashSet<IDemolishable> lookup)
		{
			Building building;
			if (!this.TryGetBuilding(tile, out building) || building.GetControlledBy() != actor)
			{
				return;
			}
			IBuildModeInfo info = building.GetComponent<IBuildModeInfo>();
			if ((info == null || info.CanBeDemolished()) && (lookup == null || lookup.Add(building)))
			{
				preAlloc.Add(building);
			}
		}

		/// <summary>
		/// Lets every building switch its running effects when its working state changed.
		/// </summary>
		private void Update()
		{
			for (int i = 0; i < this.buildingsList.Count; i++)
			{
				this.buildingsList[i].UpdateBuilding();
			}
		}

		public bool TryGetBuilding(int tile, out Building building)
		{
			return this._buildingsByTile.TryGetValue(tile, out building);
		}

		/// <summary>
		/// The building standing on the tile, or null.
		/// </summary>
		public Building GetBuilding(int tile)
		{
			Building building;
			this._buildingsByTile.TryGetValue(tile, out building);
			return building;
		}

		public void RegisterValidator(IBuildingValidator validator)
		{
			this._validators.Add(validator);
		}

		/// <summary>
		/// True when every registered validator allows building the prefab.
		/// </summary>
		public bool CanBuild(Building prefab)
		{
			foreach (IBuildingValidator validator in this._validators)
			{
				if (!validator.CanBuild(prefab))
				{
					return false;
				}
			}
			return true;
		}
	}
}
