/*
 * Moves products on a timer from nearby source buildings into this building's own storage, then
 * hands them out to nearby target buildings whose current recipe still lacks them. The building
 * discoverer's register and unregister events fill the source and target lists, each building
 * being sorted by its category. On each interval tick, Update pulls every distributed product from
 * the sources and then spreads it over the targets in round-robin order. The amount handed out is
 * added up and, at each day end, logged to the analysis item and reset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace BelnoTor {

  /// <summary>
  /// Each building is sorted as a source or a target by category; sourceCategories and
  /// targetCategories act as filters, and an empty list lets every building through.
  /// </summary>
  [SavegameEntityComponent]
  public class ProductDistributor : BuildingBehaviour, IBuildingCreatedCallbackReceiver {
    [GameDataObjectProperty(typeof(ProductDefinition))]
    public List<ProductDefinition> distributedProducts;
    public float updateIntervalInDays = 1;

    [GameDataObjectProperty(typeof(DataCategory), nameof(GameData.buildingCategories))]
    public List<DataCategory> sourceCategories;

    [GameDataObjectProperty(typeof(DataCategory), nameof(GameData.buildingCategories))]
    public List<DataCategory> targetCategories;

    [GameDataObjectProperty(typeof(AnalysisItemDefinition))]
    public AnalysisItemDefinition distributionAnalysisItemDef;
    public int maxAcquiredProduct = 99;

    /// <summary>
    /// Units handed to targets since the last day end; UpdateAnalysis logs and resets it.
    /// </summary>
    private int _distributed = 0;
    /// <summary>
    /// Seconds accumulated toward the next distribution; ShouldDistribute keeps the remainder past
    /// each interval.
    /// </summary>
    private float _timeSinceLastDistribution = 0f;
    private List<RecipeUser> _sources = new List<RecipeUser>();
    private List<RecipeUser> _targets = new List<RecipeUser>();
    private LazyComponentRef<BuildingDiscoverer> _discoverer;
    private LazyComponentRef<TransportPriorityResolver> _priority;

    /// <summary>
    /// Index of the last target that received goods, so the next round starts one past it; -1
    /// starts the first round at index 0.
    /// </summary>
    [SavegameSerialized] private int _lastTargetIndex = -1;

    private BuildingDiscoverer discoverer => _discoverer.Get(this);
    private TransportPriorityResolver priority => _priority.Get(this);

    public int sourceCount => _sources.Count;
    public int targetCount => _targets.Count;

    /// <summary>
    /// Appends the current sources to the caller's list, or to a pooled list when none is given;
    /// the list is not cleared first.
    /// </summary>
    public List<RecipeUser> GetSourcesWithinRange(List<RecipeUser> preAlloc = null) {
      ListPool<RecipeUser>.GetIfNull(ref preAlloc);

      foreach (var recipeUser in _sources) {
        preAlloc.Add(recipeUser);
      }

      return preAlloc;
    }

    public List<RecipeUser> GetTargetsWithinRange(List<RecipeUser> preAlloc = null) {
      ListPool<RecipeUser>.GetIfNull(ref preAlloc);

      foreach (var recipeUser in _targets) {
        preAlloc.Add(recipeUser);
      }

      return preAlloc;
    }

    public bool IsValidSource(Building source) {
      // A source with no IWarehouseClient component counts as allowed.
      return InAnySourceCategory(source) && (source.GetComponent<IWarehouseClient>()?.canUseProductDistributor ?? true);
    }

    public bool IsValidTarget(Building target) {
      return InAnyTargetCategory(target);
    }

    /// <summary>
    /// Returns true only when CountNeeded is positive, that is, the target's current recipe still
    /// lacks the product.
    /// </summary>
    public bool NeedsToDistribute(ProductDefinition product, RecipeUser target) {
      return CountNeeded(product, target) > 0;
    }

    private void OnDiscoverableRegistered(BuildingDiscoverer sender, IDiscoverable discoverable) {
      var recipeUser = discoverable as RecipeUser;
      if (!recipeUser) return;

      // The source check runs first, so a building that fits both source and target categories is
      // only ever a source.
      if (IsValidSource(recipeUser.building)) {
        _sources.Add(recipeUser);
      } else if (IsValidTarget(recipeUser.building)) {
        _targets.Add(recipeUser);
      }
    }

    private void OnDiscoverableUnregistered(BuildingDiscoverer sender, IDiscoverable discoverable) {
      var recipeUser = discoverable as RecipeUser;
      if (!recipeUser) return;

      // Classification is recomputed here instead of stored, so removal hits the same list only if
      // the building's category and warehouse flag are unchanged since registration.
      if (IsValidSource(recipeUser.building)) {
        _sources.Remove(recipeUser);
      } else if (IsValidTarget(recipeUser.building)) {
        _targets.Remove(recipeUser);
      }
    }

    private bool InAnySourceCategory(Building building) {
      return sourceCategories.Count == 0 || building.category.IsInAnyCategory(sourceCategories);
    }

    private bool InAnyTargetCategory(Building building) {
      return targetCategories.Count == 0 || building.category.IsInAnyCategory(targetCategories);
    }

    private void UpdateAnalysis(GameDate gd) {
      analysis.LogAnalysisData(distributionAnalysisItemDef, _distributed);
      _distributed = 0;
    }

    private void Update() {
      if (!ShouldDistribute()) return;

      foreach (var distributedProduct in distributedProducts) {
        // Acquiring runs before the transport-block check, so a blocked product is still gathered
        // into this storage; only handing it out is skipped.
        AcquireProduct(distributedProduct);

        if (priority.IsTransportBlocked(distributedProduct, TransportPriorityResolver.TransportType.AUTO)) continue;
        DistributeProduct(distributedProduct);
      }
    }

    private bool ShouldDistribute() {
      // Example: 1 day at 60 seconds per day gives 60; after 60.5 accumulated seconds this returns
      // true and keeps 0.5 toward the next tick. The comparison is strict, so exactly 60 waits one
      // more frame.
      float secondsBetweenDistribution = updateIntervalInDays * ManagerBehaviour<TimeManager>.instance.secondsPerDay;
      _timeSinceLastDistribution += Time.deltaTime;

      if (_timeSinceLastDistribution > secondsBetweenDistribution) {
        _timeSinceLastDistribution -= secondsBetweenDistribution;
        return true;
      }

      return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool AllManualProvidersSatisfied(ProductDefinition product,
                                             List<IManualProductProvider> manualProviders) {
      foreach (var provider in manualProviders) {
        if (!provider.AllConsumersSatisfied(product)) return false;
      }
      return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void AcquireProduct(ProductDefinition product) {
      var manualProviders = ListPool<IManualProductProvider>.Get();

      foreach (var source in _sources) {
        // Free space is read again for each source because earlier sources have already filled
        // part of it; the loop stops once nothing more fits.
        int freeSpace = storage.FreeSpace(product);
        if (freeSpace == 0) break;

        // do not empty a storage with a manual provider
        if (!(source.logistics.options.HasFlag(LogisticsUserOptions.AUTO_WH))) {
          manualProviders.Clear();
          source.GetComponents(manualProviders);
          if (!AllManualProvidersSatisfied(product, manualProviders)) {
            continue;
          }
        }

        int pulledAmount = source.storage.Count(product);
        if (pulledAmount > 0) {
          // Take the absolute min of [1] amount availabe, [2] max amount we want to pull, and [3] the amount we can
          // theoretically fit into our storage (we could have less due reservations)
          var amount = Mathf.Min(pulledAmount, maxAcquiredProduct);
          amount = Mathf.Min(amount, freeSpace);
          storage.Put(product, source.storage.Pull(product, amount));
        }
      }

      ListPool<IManualProductProvider>.Return(manualProviders);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void DistributeProduct(ProductDefinition product) {
      var storageCount = storage.Count(product);

      for (var i = 0; i < _targets.Count; i++) {
        if (storageCount == 0) return;

        // Round-robin start: with 3 targets and _lastTargetIndex 1, the visit order is 2, 0, 1, so
        // no target is always served first.
        var index = (_lastTargetIndex + 1 + i) % _targets.Count;
        var target = _targets[index];
        var neededCount = CountNeeded(product, target);

        if (neededCount > 0) {
          var amountToPut = Mathf.Min(neededCount, storageCount);
          // Capped by the target's free space too, so the pull never takes more than the target
          // can hold.
          amountToPut = Mathf.Min(amountToPut, target.storage.FreeSpace(product));

          if (amountToPut > 0) {
            target.storage.Put(product, storage.Pull(product, amountToPut));
            storageCount -= amountToPut;
            _distributed += amountToPut;
            _lastTargetIndex = index;
          }
        }
      }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int CountNeeded(ProductDefinition product, RecipeUser target) {
      if (!target.currentRecipe) return 0;

      // Demand is the recipe's ingredient count, multiplied by the module count when there is a
      // module owner, minus what the target already holds. Example: 2 per recipe, 3 modules and 4
      // stored gives 2. The result can be negative, which callers treat as no need.
      int needed = target.currentRecipe.ingredients.Count(product);
      ModuleOwner moduleOwner = target.building.moduleOwner;

      if (moduleOwner) {
        needed *= moduleOwner.moduleCount;
      }

      needed -= target.storage.Count(product);
      return needed;
    }

    public void OnCreated(Building building) {
      // The distributed product list is passed for both arguments.
      logistics.UpdateLogistics(distributedProducts, distributedProducts);
    }

    private void Awake() {
      if (distributionAnalysisItemDef) {
        analysis.InitializeAnalysisItemDefUsage(distributionAnalysisItemDef);
      }

      // event subscription
      discoverer.discoverableRegistered += OnDiscoverableRegistered;
      discoverer.discoverableUnregistered += OnDiscoverableUnregistered;
      ManagerBehaviour<TimeManager>.instance.onDayEnd += UpdateAnalysis;
    }

    private void OnDestroy() {
      // Managers and the discoverer may already be destroyed during teardown, so each is checked
      // before unsubscribing.
      if (ManagerBehaviour<TimeManager>.instance) {
        ManagerBehaviour<TimeManager>.instance.onDayEnd -= UpdateAnalysis;
      }

      if (discoverer) {
        discoverer.discoverableUnregistered -= OnDiscoverableUnregistered;
        discoverer.discoverableRegistered -= OnDiscoverableRegistered;
      }
    }
  }

}
