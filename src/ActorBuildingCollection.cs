/*
 * Keeps the buildings owned by an actor in one list plus indexes by prefab and by tag, and tracks
 * their RecipeUser and BuildingPollutionEffect components in two public lists. Add and Remove
 * update every index under a write lock, then raise onBuildingAdded or onBuildingRemoved after the
 * lock is released. Add also subscribes to the building's onDemolish, so a demolished building
 * removes itself. The lookups, Count and the enumerators take no lock, so callers who need a
 * stable view bracket their reads with EnterReadLock and ExitReadLock. For savegames only building
 * GUIDs are stored, and loading replays Add for each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace BelnoTor {
	[SavegameSpecialSerialized]
	public class ActorBuildingCollection : IActorBuildingCollection, IEnumerable<Building>, System.Collections.IEnumerable
	{
		public List<RecipeUser> recipeUsers { get;  } = new List<RecipeUser>();
		public List<BuildingPollutionEffect> affectedByPollution { get; } = new List<BuildingPollutionEffect>();

		/// <summary>
		/// The default ReaderWriterLockSlim does not allow recursion. Events are raised only after
		/// the lock is released, so handlers can call back into Add or Remove without hitting the
		/// recursion check.
		/// </summary>
		private readonly ReaderWriterLockSlim _readWriteLock = new ReaderWriterLockSlim();
		protected readonly List<Building> _buildings = new List<Building>();

		private readonly Dictionary<Building, List<Building>> _buildingsByPrefab = new Dictionary<Building, List<Building>>();
		private readonly Dictionary<BuildingTag, List<Building>> _buildingsByTag = new Dictionary<BuildingTag, List<Building>>();

		/// <summary>
		/// Set just before each tag's Visit, because the tag delegate carries only the tag;
		/// AddForTag and RemoveForTag read the building from here. It is only written while the
		/// write lock is held.
		/// </summary>
		private Building _tempBuilding;
		private readonly Action<Building, IActor, IActor> _onBuildingDemolishedDelegate;
		private readonly Action<BuildingTag> _addForTagDelegate;
		private readonly Action<BuildingTag> _removeForTagDelegate;

		/// <summary>
		/// The delegates are built once here, so every Add, Remove and Visit passes the same
		/// instances without allocating a new delegate per call.
		/// </summary>
		public ActorBuildingCollection() {
			_onBuildingDemolishedDelegate = OnBuildingDemolished;
			_addForTagDelegate = AddForTag;
			_removeForTagDelegate = RemoveForTag;
		}

		public int count => _buildings.Count;

		public void EnterReadLock()
		{
			_readWriteLock.EnterReadLock();
		}

		public void ExitReadLock()
		{
			_readWriteLock.ExitReadLock();
		}

		public event Action<Building> onBuildingAdded;
		public event Action<Building> onBuildingRemoved;

		/// <summary>
		/// There is no check for an existing entry. Adding the same building twice lists it twice
		/// in each index and subscribes its onDemolish handler twice.
		/// </summary>
		public virtual void Add(Building building) {
			if (building == null) {
				throw new ArgumentNullException(nameof(building));
			}

			_readWriteLock.EnterWriteLock();

			try
			{
				SynchronizedAdd(building);
			}
			finally
			{
				_readWriteLock.ExitWriteLock();
			}

			onBuildingAdded?.Invoke(building);

			// A later demolish runs OnBuildingDemolished and then Remove, which takes this
			// subscription off again.
			building.onDemolish += _onBuildingDemolishedDelegate;
		}

		private void SynchronizedAdd(Building building)
		{
			_buildings.Add(building);

			GetCollectionForPrefab(building.prefab).Add(building);

			// Check against all tags this building has to add to.
			_tempBuilding = building;
			foreach (var tag in building.tags) {
				tag.Visit(_addForTagDelegate);
			}

			AddBuildingComponents(building);
		}

		private void OnBuildingDemolished(Building building, IActor demolisher, IActor owner) {
			Remove(building);
		}

		public virtual void Remove(Building building) {
			if (building == null) {
				Debug.LogError("Attempted to remove null building!");
				return;
			}

			_readWriteLock.EnterWriteLock();

			try
			{
				// A building that is not in the list returns here. The finally block still
				// releases the lock, and neither the event nor the unsubscribe runs.
				if (!SynchronizedRemove(building))
				{
					return;
				}
			}
			finally
			{
				_readWriteLock.ExitWriteLock();
			}

			onBuildingRemoved?.Invoke(building);

			building.onDemolish -= _onBuildingDemolishedDelegate;
		}

		private bool SynchronizedRemove(Building building)
		{
			// The main list decides membership, so the prefab, tag and component lists are only
			// touched when the building was actually present.
			if (!_buildings.Remove(building))
			{
				return false;
			}

			GetCollectionForPrefab(building.prefab).Remove(building);

			_tempBuilding = building;

			foreach (var tag in building.tags) {
				tag.Visit(_removeForTagDelegate);
			}

			RemoveBuildingComponents(building);

			return true;
		}

		/// <summary>
		/// Returns the list from the same lookup that SynchronizedAdd and SynchronizedRemove
		/// modify, without copying or locking. Iterate it under EnterReadLock if other threads may
		/// add or remove buildings.
		/// </summary>
		public virtual List<Building> Filter(Building prefab) {
			// The bool conversion makes a destroyed Unity object fail this check the same way null
			// does.
			if (!prefab) {
				throw new ArgumentNullException(nameof(prefab));
			}

			return GetCollectionForPrefab(prefab);
		}

		public virtual List<Building> Filter(BuildingTag tag) {
			if (!tag) {
				throw new ArgumentNullException(nameof(tag));
			}

			return GetCollectionForTag(tag);
		}

		public virtual int Count(Building prefab) {
			if (!prefab) {
				throw new ArgumentNullException(nameof(prefab));
			}

			return GetCollectionForPrefab(prefab).Count;
		}

		public virtual int Count(BuildingTag tag) {
			if (!tag) {
				throw new ArgumentNullException(nameof(tag));
			}

			return GetCollectionForTag(tag).Count;
		}

		/// <summary>
		/// With no zone, any building of the prefab counts; otherwise at least one must lie in the
		/// zone. Example: three mills, none of them in the zone, gives false. A null prefab throws
		/// inside Filter.
		/// </summary>
		public bool Contains(Building prefab, RegionZone zone = null) {
			var buildingsWithPrefab = Filter(prefab);
			if (buildingsWithPrefab.Count > 0) {
				if (zone == null) {
					return true;
				}
				foreach (var building in buildingsWithPrefab) {
					if (zone.Contains(building)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the List struct enumerator, so foreach over the collection does not box; the
		/// interface versions below hand out the same enumerator boxed.
		/// </summary>
		public List<Building>.Enumerator GetEnumerator() {
			return _buildings.GetEnumerator();
		}

		private void AddForTag(BuildingTag tag) {
			GetCollectionForTag(tag).Add(_tempBuilding);
		}

		private void RemoveForTag(BuildingTag tag) {
			GetCollectionForTag(tag).Remove(_tempBuilding);
		}

		/// <summary>
		/// Both lookups go through GetSafe with a null default. The add, remove and count paths use
		/// whichever list it returns directly.
		/// </summary>
		private List<Building> GetCollectionForPrefab(Building prefab) => _buildingsByPrefab.GetSafe(prefab, default(List<Building>));
		private List<Building> GetCollectionForTag(BuildingTag tag) => _buildingsByTag.GetSafe(tag, default(List<Building>));

		protected virtual void AddBuildingComponents(Building building) {
			UpdateBuildingComponents(building, recipeUsers);
			UpdateBuildingComponents(building, affectedByPollution);
		}

		protected virtual void RemoveBuildingComponents(Building building) {
			UpdateBuildingComponents(building, recipeUsers, isRemoving: true);
			UpdateBuildingComponents(building, affectedByPollution, isRemoving: true);
        }

        /// <summary>
        /// GetComponent returns only the first T on the building's GameObject, so each building
        /// adds at most one entry to each list.
        /// </summary>
        protected virtual void UpdateBuildingComponents<T>(Building building, ICollection<T> collection, bool isRemoving = false) where T : MonoBehaviour {
			var component = building.GetComponent<T>();
			
            // Unity's overloaded null check also catches the fake-null objects returned for
            // missing components.
            if (component == null) {
				return;
			}
			
            if (isRemoving) {
				collection.Remove(component);
			} else {
				collection.Add(component);
			}
		}


		#region Savegames

		/// <summary>
		/// Filled only by OnSavegameSerialize and set to null after loading, so outside those
		/// points the live building list is the only record.
		/// </summary>
		[SavegameSerialized]
		protected List<Guid> _savegameBuildings;

		public virtual void InitializeAfterSavegameLoad()
		{
			// Each GUID goes through Add, which rebuilds the indexes, component lists,
			// onBuildingAdded handlers and demolish subscriptions. A GUID that no longer maps to
			// an object is skipped silently, and an exception from one building is logged without
			// stopping the rest.
			foreach (var savegameGuid in _savegameBuildings)
			{
				try
				{
					Building building;
					if (GuidMapper.instance.TryGetObjectByGUID(savegameGuid, out building))
					{
						Add(building);
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			_savegameBuildings = null;
		}


		IEnumerator<Building> IEnumerable<Building>.GetEnumerator()
		{
			return _buildings.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public virtual void OnSavegameSerialize()
		{
			// Preallocated to the building count. GUIDs keep the list's order, so loading re-adds
			// the buildings in that same order.
			_savegameBuildings = new List<Guid>(_buildings.Count);
			foreach (var building in _buildings)
			{
				var guid = GuidMapper.instance.GetGUIDForObject(building);
				_savegameBuildings.Add(guid);
			}
		}

		#endregion
	}
}
