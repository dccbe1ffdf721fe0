/*
 * Stores products where each product has its own capacity of `slots`, kept per product id together
 * with counts of incoming (put) and outgoing (pull) reservations. Reads through Count and
 * FreeSpace adjust the stored amount by those reservations, so promised goods and promised space
 * are not handed out twice. Reserve takes a pooled handle and raises the matching counter. Put or
 * Pull with that handle later moves the goods, lowers the counter and returns the handle to the
 * pool, while ReleaseReservation cancels the reservation instead. After a save is loaded, stored
 * amounts are clamped to capacity and the reservation counters are rebuilt from the saved handle
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace BelnoTor {

  [SavegameEntityComponent]
  public class ProductSpecificProductStorage : MonoBehaviour, IProductStorage, IBuildingCreatedCallbackReceiver, IQueryInfoProvider {
    /// <summary>
    /// Keyed by product instanceId; an entry holds the stored amount plus put and pull reservation
    /// counters.
    /// </summary>
    [SavegameSerialized] private StorageSavegameDictionary _storage = new StorageSavegameDictionary();
    /// <summary>
    /// Keyed by product instanceId, with key 0 standing for a null product.
    /// </summary>
    [SavegameSerialized] private MaxAcceptedDictionary _maxAcceptedMap = new MaxAcceptedDictionary();
    /// <summary>
    /// Outstanding reservation handles; a handle only takes effect in Put, Pull or
    /// ReleaseReservation while it is still in this set.
    /// </summary>
    [SavegameSerialized] private ReservationsSavegameHashset _reservations = new ReservationsSavegameHashset();

    private IActorOwned _actorOwned;
    private ILogisticsUser _logistics;
    private IWarehouseClient _whClient;
    private Building _building;

    public int slots;

    /// <summary>
    /// Sums all stored products minus their pull reservations, not the number of distinct products.
    /// </summary>
    public int occupiedSlots => Count(null);
    /// <summary>
    /// Free space of the fullest product, capped at slots; see FreeSpace with no product.
    /// </summary>
    public int freeSlots => FreeSpace();
    public bool isEmpty => _storage.Count == 0;

    public event StorageEvent onPull;
    public event StorageEvent onPut;
    public event ReservationEvent onReserved;
    public event ReservationEvent onReservationReleased;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetMaxAccepted(ProductDefinition product) {
      return GetMaxAcceptedHelper(product?.instanceId ?? 0);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int GetMaxAcceptedHelper(int productInstanceId) {
      // A product with no entry accepts 0.
      return _maxAcceptedMap.GetSafe(productInstanceId, 0);
    }

    public void SetMaxAccepted(ProductDefinition product, int value) {
      // A negative value means no limit other than capacity. Example: with slots 30, -1 stores 30
      // and 80 is clamped to 30.
      if (value < 0) {
        value = slots;
      }

      _maxAcceptedMap[product?.instanceId ?? 0] = Mathf.Min(value, slots);
    }

    public void ClearMaxAccepted() {
      _maxAcceptedMap.Clear();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public virtual int FreeSpace(ProductDefinition definition = null, bool ignorePutReservations = false,
                                 bool ignorePullReservations = true,
                                 IActor reserver = null) {
      // With no product, the result is the smallest free space over all stored products. Example:
      // slots 50, product A at 20 plus 10 incoming gives 20 free, product B at 45 gives 5, so the
      // result is 5. An empty storage leaves int.MaxValue, which the final Min turns into slots.
      if (definition is null) {
        // it's a full storage scan so we prioritise freeness of a smallest slot possible
        int minFreeSpaceForPossibleProducts = int.MaxValue;

        foreach (var productData in _storage) {
          int freeSpaceForProduct = FreeSpaceHelper(productData.Key, ignorePutReservations, ignorePullReservations);
          minFreeSpaceForPossibleProducts = Mathf.Min(minFreeSpaceForPossibleProducts, freeSpaceForProduct);
          // Zero cannot get any lower, so the scan stops early.
          if (minFreeSpaceForPossibleProducts == 0) {
            return 0;
          }
        }

        return Mathf.Min(minFreeSpaceForPossibleProducts, slots);
      }

      return FreeSpaceHelper(definition.instanceId, ignorePutReservations, ignorePullReservations);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int FreeSpaceHelper(int productInstanceId, bool ignorePutReservations = false,
                                bool ignorePullReservations = true) {
      int count = CountHelper(productInstanceId, ignorePutReservations, ignorePullReservations);
      // Each product is measured against the full `slots`, not a shared pool. By default incoming
      // puts count as occupied and pending pulls are ignored. Example: slots 20, 10 stored and 4
      // incoming gives 6.
      return Mathf.Max(0, slots - count);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetSlots(ProductDefinition definition = null) {
      return slots;
    }

    public bool CanTake(ProductDefinition definition, int amount) {
      return Count(definition) >= amount;
    }

    public int Count(ProductDefinition definition = null, bool ignorePutReservations = true,
                     bool ignorePullReservations = false) {
      if (definition == null) {
        int count = 0;
        foreach (var productData in _storage) {
          count += CountHelper(productData.Key, ignorePutReservations, ignorePullReservations);
        }

        return count;
      } else {
        return CountHelper(definition.instanceId, ignorePutReservations, ignorePullReservations);
      }
    }

    /// <summary>
    /// Same result as the three-argument Count with its defaults: the stored amount minus pending
    /// pulls, with incoming puts left out.
    /// </summary>
    public int Count(ProductDefinition definition = null) {
      if (definition is null) {
        return Count(null, true, false);
      }

      if (_storage.TryGetValue(definition.instanceId, out StorageData data)) {
        return data.storage - data.pulls;
      } 

      return 0;
    }

    private int CountHelper(int productInstanceId, bool ignorePutReservations = true,
                            bool ignorePullReservations = false) {
      if (_storage.TryGetValue(productInstanceId, out StorageData data)) {
        int count = data.storage;
        // Example: 10 stored, 4 incoming and 3 pending pulls gives 7 with the defaults, 14 when
        // puts are included and pulls ignored, and 11 when both are included.
        if (!ignorePutReservations) {
          count += data.puts;
        }

        if (!ignorePullReservations) {
          count -= data.pulls;
        }

        return count;
      }

      return 0;
    }

    public virtual int Put(ProductDefinition definition, int amount, IActor putter = null) {
      var data = _storage.GetSafe(definition.instanceId, null);

      // The amount stored is capped at the remaining capacity and returned. onPut listeners
      // receive the requested amount.
      int freeSpace = slots - data.storage;
      var putAmount = Mathf.Min(freeSpace, amount);
      data.storage += putAmount;

      if (data.storage > slots) {
        Debug.LogError($"Storage overflow found in {this}");
      }

      onPut?.Invoke(definition, amount, putter);
      return putAmount;
    }

    public virtual int Put(StorageReservationHandle reservation) {
      // Removing first makes the call act once per handle; a handle not in the set returns 0 and
      // changes nothing.
      if (_reservations.Remove(reservation)) {
        if (!_storage.TryGetValue(reservation.definition.instanceId, out StorageData data)) {
          Debug.Log("Releasing reservation for a missing product");
          data = new StorageData();
          _storage.Add(reservation.definition.instanceId, data);
        }

        int freeSpace = slots - data.storage;
        var putAmount = Mathf.Min(freeSpace, reservation.amount);
        data.storage += putAmount;

        if (data.storage > slots) {
          Debug.LogError($"Storage overflow found in {this}");
        }

        onPut?.Invoke(reservation.definition, reservation.amount, reservation.reserver);
        // The whole reserved amount is taken off the incoming counter, even if less fit. The
        // counter is floored at 0 when it would go negative.
        data.puts -= reservation.amount;
        if (data.puts < 0) {
          Debug.LogError($"Put reservations underflow found in {this}");
          data.puts = 0;
        }

        // The storage stops listening to the handle before returning it to the pool, so a later
        // release of the pooled handle does not call back here.
        reservation.onReleased -= ReleaseReservation;
        ManagerBehaviour<AdvancedPooledEntityManager<StorageReservationHandle, StorageReservation>>.instance
                   .ReturnEntity(reservation);
        onReservationReleased?.Invoke(reservation);

        return putAmount;
      }

      return 0;
    }

    public virtual int Pull(ProductDefinition definition, int amount, IActor puller = null) {
      if (_storage.TryGetValue(definition.instanceId, out StorageData data)) {
        // Clamped to between 0 and the stored amount. The entry is dropped once its data reports
        // empty, so products that are not stored leave no key behind.
        var pullAmount = Mathf.Max(0, Mathf.Min(data.storage, amount));
        data.storage -= pullAmount;

        if (data.isEmpty) {
          _storage.Remove(definition.instanceId);
        }

        onPull?.Invoke(definition, amount, puller);
        return pullAmount;
      }

      return 0;
    }

    public virtual int Pull(StorageReservationHandle reservation) {
      if (_reservations.Remove(reservation)) {
        if (!_storage.TryGetValue(reservation.definition.instanceId, out StorageData data)) {
          Debug.Log("Releasing reservation for a missing product");
          data = new StorageData();
          _storage.Add(reservation.definition.instanceId, data);
        }

        var pullAmount = Mathf.Max(0, Mathf.Min(data.storage, reservation.amount));
        data.storage -= pullAmount;

        // The pending-pull counter drops by the reserved amount, while the stock drops only by
        // what was actually there.
        data.pulls -= reservation.amount;
        if (data.pulls < 0) {
          Debug.LogError($"Pull reservations underflow found in {this}");
          data.pulls = 0;
        }

        if (data.isEmpty) {
          _storage.Remove(reservation.definition.instanceId);
        }

        onPull?.Invoke(reservation.definition, reservation.amount, reservation.reserver);
        reservation.onReleased -= ReleaseReservation;
        ManagerBehaviour<AdvancedPooledEntityManager<StorageReservationHandle, StorageReservation>>.instance
                   .ReturnEntity(reservation);
        onReservationReleased?.Invoke(reservation);
        return pullAmount;
      }

      return 0;
    }

    public void Clear(ProductDefinition product = null) {
      if (product == null) {
        // Every product's stock is zeroed first, so the later sweep can find the entries that have
        // no reservations left and remove them.
        foreach (KeyValuePair<int, StorageData> productData in _storage) {
          productData.Value.storage = 0;
        }

        ReleaseReservations(StorageReservationType.PULL);

        // Keys are gathered into a separate list because a dictionary cannot be changed while it
        // is being enumerated.
        var productsToRemove = ListPool<int>.Get();
        foreach (KeyValuePair<int, StorageData> productData in _storage) {
          if (productData.Value.isEmpty) {
            productsToRemove.Add(productData.Key);
          }
        }

        foreach (int productToRemove in productsToRemove) {
          _storage.Remove(productToRemove);
        }

        ListPool<int>.Return(productsToRemove);
      } else {
        // Zeroes one product and returns its pull reservation handles to the pool. Put
        // reservations for it are kept.
        StorageData data = _storage.GetSafe(product.instanceId, null);
        data.storage = 0;

        var reservationsToRemove = ListPool<StorageReservationHandle>.Get();
        foreach (StorageReservationHandle reservation in _reservations) {
          if (reservation.definition == product && reservation.type == StorageReservationType.PULL) {
            reservationsToRemove.Add(reservation);
          }
        }

        for (var i = 0; i < reservationsToRemove.Count; i++) {
          ManagerBehaviour<AdvancedPooledEntityManager<StorageReservationHandle, StorageReservation>>.instance
                     .ReturnEntity(reservationsToRemove[i]);
        }

        ListPool<StorageReservationHandle>.Return(reservationsToRemove);

        if (data.isEmpty) {
          _storage.Remove(product.instanceId);
        }
      }
    }

    public virtual bool Reserve(ProductDefinition product, int amount, StorageReservationType type, IActor actor,
                                out StorageReservationHandle reservation) {
      reservation = StorageReservationHandle.EMPTY;
      if (CanReserve(product, amount, type, actor)) {
        reservation = ManagerBehaviour<AdvancedPooledEntityManager<StorageReservationHandle, StorageReservation>>
          .instance.GetHandle();
        reservation.Initialize(amount, product, this, type, actor);
        _reservations.Add(reservation);
        // The counter is picked by the numeric value of the reservation type, so a PUT raises
        // incoming and a PULL raises pending pulls.
        StorageData data = _storage.GetSafe(product.instanceId, null);
        data.data[(int) type] += amount;
        onReserved?.Invoke(reservation);

        return true;
      }

      return false;
    }

    public bool CanReserve(ProductDefinition product, int amount, StorageReservationType type,
                           IActor reserver = null) {
      StorageData data = _storage.GetSafe(product.instanceId, null);

      switch (type) {
        case StorageReservationType.PULL:
          // A pull needs stock that no one has already claimed. A put needs capacity beyond what
          // is stored plus already incoming. Example: slots 20, 12 stored and 5 incoming allows a
          // PUT of up to 3.
          return data.storage - data.pulls >= amount;

        case StorageReservationType.PUT:
          return slots - (data.storage + data.puts) >= amount;

        default:
          throw new System.ArgumentOutOfRangeException();
      }
    }

    public virtual void ReleaseReservations(StorageReservationType type) {
      var reservationsToRemove = ListPool<StorageReservationHandle>.Get();
      // The matching reservations are collected into a fresh list before their handles are
      // returned to the pool.
      reservationsToRemove = _reservations.Where(sr => sr.type == type).ToList();

      for (var i = 0; i < reservationsToRemove.Count; i++) {
        ManagerBehaviour<AdvancedPooledEntityManager<StorageReservationHandle, StorageReservation>>.instance
                   .ReturnEntity(reservationsToRemove[i]);
      }

      ListPool<StorageReservationHandle>.Return(reservationsToRemove);
    }

    /// <summary>
    /// Cancels a reservation without moving goods: lowers its counter, floored at 0, and marks the
    /// handle handled. An unknown, invalid or already handled handle only logs an error.
    /// </summary>
    public virtual void ReleaseReservation(StorageReservationHandle reservation) {
      if (_reservations.Remove(reservation)) {
        if (reservation.isValidHandle && !reservation.wasHandled) {
          StorageData data = _storage.GetSafe(reservation.definition.instanceId, null);
          int prevAmount = data.data[(int) reservation.type];
          if (prevAmount < reservation.amount) {
            Debug.LogError($"Trying to release more than we have reserved in {this}, reservation: {reservation}");
          }

          data.data[(int) reservation.type] = Mathf.Max(0, prevAmount - reservation.amount);
          if (data.isEmpty) {
            _storage.Remove(reservation.definition.instanceId);
          }

          reservation.wasHandled = true;
          onReservationReleased?.Invoke(reservation);
        } else {
          Debug.LogError($"Trying to release a handled reservation: {reservation}");
        }
      } else {
        Debug.LogError($"Tried to release a wrong reservation: {reservation} at {this}");
      }
    }

    public virtual bool HasReservation(StorageReservationHandle storageReservation) {
      return _reservations.Contains(storageReservation);
    }
    
    public List<ProductDefinition> WriteAvailableProducts(List<ProductDefinition> lst) {
      foreach (KeyValuePair<int, StorageData> productData in _storage) {
        // Entries that only hold reservations are skipped, so only products with real stock are
        // listed.
        if (productData.Value.storage > 0) {
          lst.Add(GameData.instance.GetAsset<ProductDefinition>(productData.Key));
        }
      }

      return lst;
    }

    /// <summary>
    /// Each product is looked up again by its id, and a Product is yielded with its stored amount;
    /// pending reservations are not subtracted.
    /// </summary>
    public System.Collections.Generic.IEnumerator<Product> GetEnumerator() {
      foreach (KeyValuePair<int, StorageData> productData in _storage) {
        if (productData.Value.storage > 0) {
          ProductDefinition product = GameData.instance.GetAsset<ProductDefinition>(productData.Key);
          yield return Product.Create(product, productData.Value.storage);
        }
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    /// <summary>
    /// The query tool shows each stored product with its amount and the slots.
    /// </summary>
    public void CollectParameters(List<IQueryParameter> parameters) {
      // Built from this storage's own enumerator, so only products with real stock show up, each
      // as name, amount and capacity.
      parameters.Add(new QueryParameter {
        name = "Storage", valueGetter = context => string.Join(", ", this.Select(p => p.definition.productName + " " + p.amount + "/" + slots))
      });
    }

    public void OnCreated(Building building) {
      // The world is not ready only while a save is loading; the check waits until the tech tree
      // has initialized.
      if (!ManagerBehaviour<World>.instance.isWorldReady) {
        // on save file load, the saved storage data needs to be verified
        ManagerBehaviour<TechTreeManager>.instance.initialized += OnTechTreeManagerInitialized;
      }
    }

    private void OnTechTreeManagerInitialized(TechTreeManager techTreeManager, bool isLoadedFromSavegame) {
      // Unsubscribes first so the check runs only once per component.
      ManagerBehaviour<TechTreeManager>.instance.initialized -= OnTechTreeManagerInitialized;

      if (isLoadedFromSavegame) {
        foreach (KeyValuePair<int, StorageData> productData in _storage) {
          if (productData.Value.storage > slots) {
            Debug.LogError($"Storage overflow found in '{_building.buildingName}'!");
            // Loaded amounts above capacity are cut down to slots after an error is logged.
            productData.Value.storage = slots;
          }
        }
      }
    }

    private void Awake() {
      _actorOwned = GetComponent<IActorOwned>();
      _logistics = GetComponent<ILogisticsUser>();
      _whClient = GetComponent<IWarehouseClient>();
      // The building is kept for its name in the overflow error message.
      _building = GetComponent<Building>();
    }

    public virtual void AfterSavegameLoad() {
      // Verify reservations, remove any potential dangling reservations
      if (_reservations.RemoveWhere(res => !res.isValidHandle) > 0) {
        Debug.LogError($"Removing invalid reservations from {this}");
      }

      // The saved counters are reset and rebuilt from the surviving handles, so they match the
      // reservation set again. Example: two PUT reservations of 5 and 3 for one product give an
      // incoming count of 8.
      foreach (KeyValuePair<int, StorageData> productData in _storage) {
        productData.Value.pulls = 0;
        productData.Value.puts = 0;
      }

      foreach (StorageReservationHandle reservation in _reservations) {
        StorageData data = _storage.GetSafe(reservation.definition.instanceId, null);
        data.data[(int) reservation.type] += reservation.amount;
      }
    }
  }

}
