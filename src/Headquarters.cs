/*
 * Manages the selectable visual styles of a headquarters building, each described by a
 * HeadquartersVisualsConfig with a cost, an unlock requirement and product price modifiers for the
 * building's owner. SetVisuals switches styles in a fixed order: it removes the old style's
 * modifiers by re-applying them with a multiplier of -1, applies the new ones, rebuilds the
 * visualization, and charges the owner only the first time a style is bought. The current style's
 * modifiers are also applied in OnBuilt and after a savegame load, and removed on demolish. When
 * built, the component also assigns the building as its owner's HQ and grants a permit; it also
 * decides when the loans and research panel modules are shown.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
    [SavegameEntityComponent]
    public class Headquarters : BuildingBehaviour, IBuildModeInfo, IBuildingPanelModuleValidator, IWorldReadyListener, IBuildingBuiltCallbackReceiver
    {
        /// <summary>
        /// Still saved with the game but not read anywhere in this class; _visualsTypeConfig holds
        /// the active style.
        /// </summary>
        [SavegameSerialized]
        [Obsolete("Use _visualsTypeConfig")]
        [UsedImplicitly]
        private HeadquatersVisualsType _visualsType;
        
        [SavegameSerialized]
        [Obsolete("Use _visualsTypeConfig")]
        [UsedImplicitly]
        private int _visualsTier;

        /// <summary>
        /// The saved active style. _currentVisuals records the style that the visualization was
        /// last rebuilt for, and it is not saved. This lets UpdateVisuals detect a change after
        /// Awake or a load.
        /// </summary>
        [SavegameSerialized] private HeadquartersVisualsConfig _visualsTypeConfig;
        private HeadquartersVisualsConfig _currentVisuals;
        
        [GameDataObjectProperty(typeof(PermitType))]
        public PermitType permitGrantedWhenBuilt;

        [FormerlySerializedAs("_changeVisualsBillCategory")] [GameDataObjectProperty(typeof(MoneyBillCategory))]public MoneyBillCategory changeVisualsBillCategory;

        [GameDataObjectProperty(typeof(BuildingPanelModule))]

        public BuildingPanelModule loansBuildingPanelModule;
        [GameDataObjectProperty(typeof(BuildingPanelModule))]
        public BuildingPanelModule researchBuildingPanelModule;
        [GameDataObjectProperty(typeof(BuildingPanelModule))]
        public BuildingPanelModule contractsModule;

        /// <summary>
        /// Styles already paid for. Only configs with tier above 0 are recorded, and selecting a
        /// recorded one again without force costs nothing.
        /// </summary>
        [SavegameSerialized]
        private List<HeadquartersVisualsConfig> _purchasedVisuals = new List<HeadquartersVisualsConfig>();
        
        private LazyComponentRef<BuildingVisuals> _buildingVisuals;

        public HeadquartersVisualsConfig visualsType => _visualsTypeConfig;

        /// <summary>
        /// Sums paidToBuildAmount over every building owned by the local player, not by this
        /// building's owner.
        /// </summary>
        public float totalAssets
        {
            get
            {
                float totalAssets = 0;

                foreach (var building in ManagerBehaviour<BuildingManager>.instance.buildingsList)
                {
                    if (building.GetOwner() == Player.localPlayer)
                    {
                        totalAssets += (float)building.paidToBuildAmount;
                    }
                }

                return totalAssets;
            }
        }

        public override bool removeOnPreview => false;

        public bool AreVisualsUnlocked(HeadquartersVisualsConfig type)
        {
            return GetRequiredUnlocksForVisuals(type) <= 0;
        }

        /// <summary>
        /// Remaining unlocks = requiredUnlocks minus the owner's unlocked entries in the config's
        /// tech category, floored at 0. For example, 5 required with 3 unlocked gives 2, and 7
        /// unlocked gives 0. A config with no category counts as unlocked.
        /// </summary>
        public int GetRequiredUnlocksForVisuals(HeadquartersVisualsConfig type)
        {
            int requiredUnlocks = type.requiredUnlocks;
            TechTreeCategory techTreeCategory = type.techTreeCategory;
            
            if (!techTreeCategory) return 0;
            
            int techUnlocked = techTreeCategory.CountUnlocked(building.buildingOwner.Get<ITechTreeAgent>());

            return Mathf.Max(requiredUnlocks - techUnlocked, 0);
        }

        /// <summary>
        /// The affordability check uses the full cost even for a style already in
        /// _purchasedVisuals, which SetVisuals would not charge.
        /// </summary>
        public bool CanSetVisuals(HeadquartersVisualsConfig type)
        {
            return AreVisualsUnlocked(type) 
                && _visualsTypeConfig != type 
                && building.GetOwner().Get<IMoneyAgent>().CanPay(GetVisualsCost(type));
        }

        public float GetVisualsCost(HeadquartersVisualsConfig type)
        {
            return (float)type.cost;
        }

        /// <summary>
        /// Looks up the replacement visualization at the config's index and asks it for an icon. It
        /// falls back to the building's own construction bar icon when there is no provider or the
        /// provider returns none.
        /// </summary>
        public Sprite GetVisualsConstructionBarIcon(HeadquartersVisualsConfig visual)
        {
            Sprite icon = _buildingVisuals.Get(this).GetReplacementVisualization(building.prefab, visual.visualizationIndex).GetComponent<IBuildingConstructionBarIconImageProvider>()?.GetIcon();
            return icon != null ? icon : building.constructionBarIcon;
        }

        /// <summary>
        /// Returns false only when validation fails. With force set, the unlock, sameness and cost
        /// checks are skipped and no money is taken.
        /// </summary>
        public bool SetVisuals(HeadquartersVisualsConfig type, bool force = false)
        {
            if (!force && !CanSetVisuals(type))
            {
                Debug.LogError($"Cannot set visuals {type}.");
                return false;
            }

            // On the first assignment there may be no previous style whose modifiers need
            // removing.
            if (_visualsTypeConfig)
            {
                ClearModifiers(building.GetOwner(), _visualsTypeConfig);
            }

            _visualsTypeConfig = type;
            ApplyModifiers(building.GetOwner(), type);

            UpdateVisuals();
            
            // Payment happens only for styles not bought before. The purchase is then recorded
            // only for tier above 0, so tier-0 styles are never remembered.
            if (!_purchasedVisuals.Contains(type))
            {
                if (!force)
                {
                    MoneyManager.instance.EasyMoneySend(building.GetOwner().Get<IMoneyAgent>(), State.instance.Get<IMoneyAgent>(), GetVisualsCost(type), changeVisualsBillCategory,transform.position);
                }

                if (type.tier > 0)
                {
                    _purchasedVisuals.Add(type);
                }
            }

            return true;
        }

        /// <summary>
        /// Goes through the normal checks, so it logs an error and does nothing when the default is
        /// already active or unaffordable.
        /// </summary>
        public void SetDefaultVisuals()
        {
            SetVisuals(GetDefaultVisuals());
        }

        /// <summary>
        /// Rebuilds only when the active style differs from the last rebuilt one. Because
        /// _currentVisuals starts as null, the first call always rebuilds.
        /// </summary>
        private void UpdateVisuals()
        {
            if(_currentVisuals != _visualsTypeConfig) {
                _currentVisuals = _visualsTypeConfig;
                _buildingVisuals.Get(this)?.RebuildVisualization();
            }
        }

        public void OpenBuildingPanelContractsTab()
        {
            BuildingPanelHelper.OpenBuildingPanel(building, contractsModule);
        }

        #region Unity lifecycle
        
        /// <summary>
        /// Sets the tier-0 style without applying its modifiers; OnBuilt or OnWorldBecameReady
        /// applies them later.
        /// </summary>
        private void Awake()
        {
            _visualsTypeConfig = GetDefaultVisuals();

            if (building)
            {
                building.onDemolish += OnDemolish;
            }
        }

        private void OnDestroy()
        {
            if (building)
            {
                building.onDemolish -= OnDemolish;
            }
        }
        #endregion

        /// <summary>
        /// Returns the first tier-0 config in GameData's enumeration order, or null if there is
        /// none.
        /// </summary>
        public HeadquartersVisualsConfig GetDefaultVisuals()
        {
            foreach (var cfg in GameData.instance.GetAssetsRO(typeof(HeadquartersVisualsConfig)))
            {
                HeadquartersVisualsConfig hqVisuals = (HeadquartersVisualsConfig) cfg;
                if (hqVisuals.tier == 0)
                {
                    return hqVisuals;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the owner passed with the demolish event rather than querying the building.
        /// </summary>
        private void OnDemolish(Building building, IActor demolisher, IActor owner)
        {
            ClearModifiers(owner, visualsType);
        }

        /// <summary>
        /// Price modifiers are percentages. A modifier of 20 adds 0.2 to each affected product's
        /// price modifier, and with multiplier -1 it adds -0.2, which cancels it. The set is
        /// cleared for each price modifier, so a product listed under two categories of one
        /// modifier gets it once, but a product covered by two separate modifiers gets both.
        /// </summary>
        private void ApplyModifiers(IActor owner, HeadquartersVisualsConfig newConfig, float multiplier = 1f)
        {
            if (owner == null) return;

            HashSet<ProductDefinition> products = HashSetPool<ProductDefinition>.Get();

            foreach (var priceModifier in newConfig.priceModifiers)
            {
                products.Clear();

                FindAffectedProducts(priceModifier.categories, products);
                
                foreach (var product in products) {
                    owner.modifiers.AddProductPriceModifier(priceModifier.modifier * 0.01f * multiplier, product);
                }

            }

            HashSetPool<ProductDefinition>.Return(products);
        }

        /// <summary>
        /// Collects the result product definitions of every recipe available to each building asset
        /// in the given categories. Buildings without a recipeUser are skipped, and the set removes
        /// duplicates.
        /// </summary>
        private static void FindAffectedProducts(List<BuildingCategory> categories, ISet<ProductDefinition> productSet)
        {
            foreach (var category in categories)
            {
                foreach (Building b in GameData.instance.GetAssetsRO(category))
                {
                    if (b.recipeUser == null) continue;

                    foreach (Recipe r in b.recipeUser.availableRecipes)
                    {
                        foreach (Product p in r.result)
                        {
                            productSet.Add(p.definition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the modifiers only if it is given the same config that was applied before.
        /// </summary>
        private void ClearModifiers(IActor owner, HeadquartersVisualsConfig oldConfig)
        {
            ApplyModifiers(owner, oldConfig, -1f);
        }
        
        /// <summary>
        /// AI owners give their name to the building, and any IPlayer owner gets this building as
        /// its hq. The permit is granted in the building's region only when the owner holds none of
        /// that permit type. Then the active style's modifiers are applied.
        /// </summary>
        public void OnBuilt(Building building)
        {
            if (building.GetOwner() is AiPlayer player)
                building.buildingName = player.actorName;

            if (building.GetOwner() is IPlayer buildingOwner)
            {
                buildingOwner.hq = building;
            }

            if (permitGrantedWhenBuilt)
            {
                if (!PermitManager.instance.HasAnyPermits(building.GetOwner(), permitGrantedWhenBuilt))
                {
                    PermitManager.instance.GrantPermitToActor(building.region, permitGrantedWhenBuilt, building.GetOwner());
                }
            }

            ApplyModifiers(building.GetOwner(), visualsType);
        }

        public bool CanBeDuplicated() => false;

        public bool CanBeDemolished() => false;

        public bool CanBeUndone() => false;

        /// <summary>
        /// This validator decides only for the loans and research modules.
        /// </summary>
        public bool IsValidatorForModule(BuildingPanelModule module)
        {
            return module == loansBuildingPanelModule || module == researchBuildingPanelModule;
        }

        /// <summary>
        /// Only the local player's own HQ shows either module. Loans are hidden when the player has
        /// infinite money, and research is hidden while the tech tree is disabled. Any other module
        /// throws, so call this only after IsValidatorForModule returns true.
        /// </summary>
        public bool ValidateModule(BuildingPanelModule module)
        {
            if (building.GetOwner() != Player.localPlayer)
            {
                return false;
            }

            if (module == loansBuildingPanelModule)
            {
                return !Player.localPlayer.Get<IMoneyAgent>().infiniteMoney;
            }

            if (module == researchBuildingPanelModule)
            {
                return TechTreeManager.instance.isEnabled;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// For a new world, OnBuilt has already applied the modifiers. After a load they are
        /// applied here for the saved style.
        /// </summary>
        public void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            UpdateVisuals();
            
            if (isLoadedFromSavegame)
            {
                ApplyModifiers(building.GetOwner(), visualsType);
            }
        }
    }
}
