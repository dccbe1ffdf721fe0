/*
 * Gives components that sit beside a Building on the same game object lazily resolved references
 * to it and to its sibling components. The settlement and buildingName properties read through the
 * Building each time they are used. Subclasses override the preview hooks and the game-data
 * callback, which do nothing here.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	public class BuildingBehaviour : MonoBehaviour, IGameDataLoadedListener, ICacheDependencyObject
	{
		public Building building
		{
			get
			{
				return this._building.Get(this);
			}
		}

		public SettlementBase settlement
		{
			get
			{
				return this.building.settlement;
			}
		}

		public string buildingName
		{
			get
			{
				return this.building.buildingName;
			}
		}

		public BuildingLogistics logistics
		{
			get
			{
				return this._logistics.Get(this);
			}
		}

		public BuildingAnalysis analysis
		{
			get
			{
				return this._analysis.Get(this);
			}
		}

		public TechTreeUser techTreeUser
		{
			get
			{
				return this._techTreeUser.Get(this);
			}
		}

		public BuildingTransportManager transport
		{
			get
			{
				return this._transport.Get(this);
			}
		}

		public IProductStorage storage
		{
			get
			{
				return this._storage.Get(this);
			}
		}

		private LazyComponentRef<Building> _building;

		private LazyComponentRef<BuildingLogistics> _logistics;

		private LazyComponentRef<BuildingAnalysis> _analysis;

		private LazyComponentRef<TechTreeUser> _techTreeUser;

		private LazyComponentRef<BuildingTransportManager> _transport;

		private LazyComponentRef<IProductStorage> _storage;

		public virtual void InitializeAsPreview(GameObject prefab, Material replaceMaterial = null)
		{
		}

		/// <summary>
		/// Defaults to true, so Building.CreateTemporaryVisualization leaves a behaviour out of a
		/// preview unless a subclass overrides this to false.
		/// </summary>
		public virtual bool removeOnPreview
		{
			get
			{
				return true;
			}
		}

		public virtual void OnGameDataLoaded()
		{
		}

		/// <summary>
		/// Resolves only the Building reference ahead of time; the other references still resolve
		/// on first property access.
		/// </summary>
		public void CacheDependencies()
		{
			this._building.Get(this);
		}
	}
}
