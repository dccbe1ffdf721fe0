/*
 * Previews and places one building, or one module, from a blueprint. The building constructor
 * resolves the prefab and finds the effective module limit. It applies tech-tree unlock effects to
 * a temporary ModuleOwner on a supplied object, reads the resulting limit, then destroys it. The
 * module constructor links to its owner's placer and hands the owner's initial recipe to the
 * placement context. Initialize builds a tinted temporary visualisation, and ValidatePlacement
 * checks owner state, module limit, unlock state and the placement validator, then retints and
 * reprices. Place validates, creates the building, attaches a module to its already placed owner,
 * charges money and publishes events.
 */
using System.Collections.Generic;
using BelnoTor;
using UnityEngine;

namespace Blueprints
{
    public class BlueprintPlacementBuilding
    {
        public BelnoTor.Building prefab => _prefab;
        private Renderer[] _renderers;
        private BuildingPlacementValidator _validator;
        private BuildingVisuals _visuals;
        private readonly BelnoTor.Building _prefab;
        public GameObject visualizationInstance => _visualizationInstance;
        private GameObject _visualizationInstance;
        private Material _validMaterial;
        private Material _invalidMaterial;

        public bool placementAllowed => _placementAllowed;

        private PlacementContext _placementContext = new PlacementContext();
        private BelnoTor.Direction _direction;
        private bool _placementAllowed;
        private double _cost;

        public double cost => _cost;

        private readonly bool _isModule;
        public bool isModule => _isModule;

        private readonly BlueprintPlacementBuilding _moduleOwnerPlacer;
        /// <summary>
        /// Stays 5 unless the prefab has both a ModuleOwner and a TechTreeUser, in which case the
        /// constructor replaces it with the tech-adjusted limit.
        /// </summary>
        private int _maxModuleCount = 5;
        public int maxModuleCount => _maxModuleCount;
        private List<BlueprintModuleData> _modulesToPlace;
        private BelnoTor.Building _placedInstance;
        public BelnoTor.Building placedInstance => _placedInstance;

        /// <summary>
        /// Position inside the blueprint; the live world position is held by the visualisation's
        /// transform.
        /// </summary>
        private Vector3 _baseLocalPos;
        public Vector3 baseLocalPos => _baseLocalPos;

        /// <summary>
        /// Recomputed on every validation from the current tile and direction, and passed along
        /// with the placed-building event.
        /// </summary>
        private List<int> _affectedTiles = new List<int>();

        public bool blockedBecauseMissingTech;

        /// <summary>
        /// Set only for modules. Harvesters and fields skip the unlock check, and a valid one
        /// increments the owner's registeredModulesCount.
        /// </summary>
        private bool _isHarvester;
        private bool _isField;
        /// <summary>
        /// Lives on the owner's placer and is raised by its harvester and field modules each time
        /// one of them validates as allowed; the module-limit check compares it with
        /// maxModuleCount.
        /// </summary>
        public int registeredModulesCount; 
        
        public BlueprintPlacementBuilding(BlueprintBuildingData buildingData, GameObject gameObjectForTechTreeEffects)
        {
            _isHarvester = false;
            _isField = false;
            _baseLocalPos = buildingData.position;
            _direction = buildingData.direction;
            _prefab = (Building) buildingData.prefabIdentifier.GetPrefab();
            _modulesToPlace = buildingData.modulesDatas;

            if (_prefab.moduleOwner)
            {
                var techTreeUser = _prefab.GetComponent<TechTreeUser>();
                if (techTreeUser)
                {
                    // The temporary ModuleOwner copies the prefab's module settings so the unlock
                    // effects have something to modify. The adjusted limit is read before the
                    // component is destroyed.
                    var fakeModuleOwner = gameObjectForTechTreeEffects.GetOrAddComponent<ModuleOwner>();
                    fakeModuleOwner.modulePrefab = _prefab.moduleOwner.modulePrefab;
                    fakeModuleOwner.maxModuleCount = _prefab.moduleOwner.maxModuleCount;
                    techTreeUser.TryApplyingUnlockEffects(gameObjectForTechTreeEffects, Player.localPlayer.techTree);
                    _maxModuleCount = fakeModuleOwner.maxModuleCount;
                    Object.Destroy(fakeModuleOwner);
                }
            }

            Initialize();
        }

        public BlueprintPlacementBuilding(BlueprintModuleData moduleData, BlueprintPlacementBuilding moduleOwnerPlacer)
        {
            _baseLocalPos = moduleData.position;
            _moduleOwnerPlacer = moduleOwnerPlacer;
            _isModule = true;
            _direction = moduleData.direction;
            _prefab = (BelnoTor.Building) moduleData.prefabIdentifier.GetPrefab();

            _isHarvester = _prefab.GetComponent<Harvester>() != null;
            _isField = _prefab.GetComponent<Field>() != null;

            // The owner's initial recipe goes to the validator through the placement context.
            if (moduleOwnerPlacer.prefab.recipeUser)
            {
                _placementContext.recipe = moduleOwnerPlacer.prefab.recipeUser.initialRecipe;
            }

            Initialize();
        }

        private void Initialize()
        {
            // Both materials come from the blueprint place mode singleton, which must exist before
            // any placer is built.
            _validMaterial = BuildModes.BlueprintPlaceMode.instance.validObjectMaterial;
            _invalidMaterial = BuildModes.BlueprintPlaceMode.instance.invalidObjectMaterial;

            _visualizationInstance = BelnoTor.Building.CreateTemporaryVisualization(_prefab, _direction,
                _validMaterial);
            // The ghost's tile highlight is removed so only the tinted model shows.
            var tileHighlight = _visualizationInstance.GetComponentInChildren<TileHighlight>();
            if (tileHighlight)
            {
                Object.Destroy(tileHighlight);
            }

            // The renderers are cached once and retinted on every validation.
            _renderers = _visualizationInstance.GetComponentsInChildren<Renderer>();
            BuildingVisuals buildingVisuals = _visualizationInstance.GetComponentInChildren<BuildingVisuals>();

            _visuals = buildingVisuals;
            _validator = _visualizationInstance.GetComponentInChildren<BuildingPlacementValidator>();

            _cost = _prefab.GetCostForActor(Player.localPlayer);
        }

        public void ValidatePlacement()
        {
            blockedBecauseMissingTech = false; 
            
            // The tile is taken from the visualisation's current world position, so validation
            // must follow any move or rotate.
            int tile = Tile.GetIndex(_visualizationInstance.transform.position);
            _affectedTiles.Clear();
            _prefab.topology.GetAffectedTiles(tile, _direction, _affectedTiles);

            // A module is rejected whenever its owner is, and in that case
            // blockedBecauseMissingTech stays false.
            if (_isModule && !_moduleOwnerPlacer.placementAllowed)
            {
                _placementAllowed = false;
            }
            else
            {
                bool canExceedModuleLimitThanks = false; 
                if (_isModule)
                {
                    canExceedModuleLimitThanks = _isHarvester || _isField;
                }

                // Reaching the owner's limit also raises blockedBecauseMissingTech: with a limit
                // of 5 and 5 registered, 5 < 5 fails. Harvesters and fields skip only the unlock
                // part, not the limit.
                if ((_isModule && !(_moduleOwnerPlacer.registeredModulesCount < _moduleOwnerPlacer.maxModuleCount)) ||
                    (!canExceedModuleLimitThanks && !Player.localPlayer.techTree.IsBuildingUnlocked(_prefab)))
                {
                    blockedBecauseMissingTech = true;
                    _placementAllowed = false;
                }
                else
                {
                    _placementAllowed = _validator.ValidatePlacement(_prefab, Player.localPlayer, _placementContext,
                        tile, _direction, _affectedTiles);
                }
               

                // Only allowed harvester and field modules count toward the owner's total.
                if (placementAllowed && _isModule)
                {
                    if (_isHarvester || _isField)
                    {
                        _moduleOwnerPlacer.registeredModulesCount += 1;
                    }
                }
            }

            foreach (var rend in _renderers)
            {
                if (_placementAllowed)
                {
                    rend.sharedMaterial = _validMaterial;
                }
                else
                {
                    rend.sharedMaterial = _invalidMaterial;
                }
            }

            // The cost is recomputed for the actual tile, and Place charges this value.
            _cost = _prefab.GetCostForActor(Player.localPlayer, tile);
        }

        public void Place()
        {
            // Checks again at the current position, which also refreshes _cost and _affectedTiles
            // before they are used.
            ValidatePlacement();

            if (!_placementAllowed)
            {
                return;
            }

            BelnoTor.Int2 coords = Tile.GetCoordinates(_visualizationInstance.transform.position);
            var building = BelnoTor.Building.Create(_prefab, coords.x, coords.y, _direction, Player.localPlayer);

            if (_isModule)
            {
                var owner = _moduleOwnerPlacer.placedInstance;
                // If the owner has not been placed yet, an error is logged and the module is still
                // built and charged, but it is not attached to any owner.
                if (owner == null)
                {
                    Debug.LogError("You need to place owner first, then module!");
                }
                else
                {
                    owner.moduleOwner.OnBuildingCreatedInContext(building);
                    owner.outline.OnBuildingCreatedInContext(building);
                }
            }

            // Analytics is optional and skipped when no manager instance exists.
            if (CachedManagerBehaviour<AnalyticsManager>.instance)
            {
                CachedManagerBehaviour<AnalyticsManager>.instance.BuidingConstructed(building);

                if (building.category.IsInCategory(CachedManagerBehaviour<AnalyticsManager>.instance.carFacilityCategory))
                {
                    CachedManagerBehaviour<AnalyticsManager>.instance.CarFactoryConstructed(building);
                }
            }  

            ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.Get<IMoneyAgent>(),
                State.instance.Get<IMoneyAgent>(), _cost,
                ManagerBehaviour<MoneyManager>.instance.buildingConstructionCategory,
                building.transform.position);

            // Calls OnBuilt on each IBuildingBuiltCallbackReceiver of the new building.
            building.Invoke<Building, IBuildingBuiltCallbackReceiver>((x, y) => x.OnBuilt(y));

            GameActionPerformedEvent e =
                new GameActionPerformedEvent(new BuildingPlacedGameAction(building, _affectedTiles), Player.localPlayer);
            ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(e);
            
            // Stored so that modules placed after this owner can attach to it.
            _placedInstance = building;
        }

        /// <summary>
        /// Moves the ghost to newWorldPos at its current height and steps the direction by
        /// rotationDirection, wrapping within 0..3: 3 + 1 becomes 0, and 0 - 1 becomes 3.
        /// </summary>
        public void Rotate(int rotationDirection, Vector3 newWorldPos)
        {
            newWorldPos.y = visualizationInstance.transform.position.y;
            _visualizationInstance.transform.position = newWorldPos;

            int desiredRotation = (byte) _direction + rotationDirection;

            if (desiredRotation < 0)
            {
                desiredRotation = 3;
            }

            if (desiredRotation > 3)
            {
                desiredRotation = 0;
            }

            _direction = (Direction) ((byte) desiredRotation);

            _visualizationInstance.transform.rotation = Tile.GetRotation((byte) _direction);
        }
    }
}
