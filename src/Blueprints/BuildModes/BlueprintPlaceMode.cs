/*
 * Edit mode that turns a stored blueprint into previews that follow the pointer and, on a left
 * click, into real buildings, roads and bridges. Place builds the lists: one entry per building
 * followed by one per module owned by it, the bridges, and the road tiles that are not building
 * tiles. Each frame UpdateInput moves the shared objects group to the tile under the pointer and
 * each preview to its rotated offset. Build validates, checks the total price, then places
 * buildings, roads and bridges in that order. OnDisable destroys the previews and empties the
 * lists, so each Place starts clean.
 */
using System.Collections.Generic;
using BelnoTor;
using UnityEngine;

namespace Blueprints.BuildModes
{
    /// <summary>
    /// Placing a blueprint: its previews follow the pointer, showing valid and invalid objects in
    /// these materials, and a click builds and pays for all of it, or refuses when any part of it
    /// cannot stand there or the player cannot pay.
    /// </summary>
    public class BlueprintPlaceMode : EditMode
    {
        /// <summary>
        /// Set by the last instance to awaken; other code reaches the mode through it.
        /// </summary>
        public static BlueprintPlaceMode instance { get; private set; }

        public Material validObjectMaterial;

        public Material invalidObjectMaterial;

        private readonly BlueprintPlacementObjectsGroup _objectsGroup = new BlueprintPlacementObjectsGroup();
        private readonly List<BlueprintPlacementBuilding> _buildings = new List<BlueprintPlacementBuilding>();
        private readonly List<BlueprintPlacementBridge> _bridges = new List<BlueprintPlacementBridge>();
        private readonly List<ConnectivityTileData> _roads = new List<ConnectivityTileData>();

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public void Place(Blueprint blueprint)
        {
            StartMode();
            foreach (BlueprintBuildingData buildingData in blueprint.buildingsData)
            {
                // Modules are added right after their building with it as owner, so the list runs
                // building, its modules, next building.
                var owner = new BlueprintPlacementBuilding(buildingData, gameObject);
                _buildings.Add(owner);
                // A building without module data contributes only itself.
                foreach (BlueprintModuleData moduleData in buildingData.modulesDatas ?? new List<BlueprintModuleData>())
                {
                    _buildings.Add(new BlueprintPlacementBuilding(moduleData, owner));
                }
            }

            foreach (BridgeData bridgeData in blueprint.bridgesData)
            {
                _bridges.Add(new BlueprintPlacementBridge(bridgeData, _objectsGroup));
            }

            // The tiles of buildings' own connections come with the buildings.
            _roads.AddRange(blueprint.connectivityData.FindAll(data => !data.isBuildingTile));
        }

        public override void OnDisable()
        {
            base.OnDisable();
            foreach (BlueprintPlacementBuilding building in _buildings)
            {
                Destroy(building.visualizationInstance);
            }
            _buildings.Clear();
            _bridges.Clear();
            _roads.Clear();
        }

        protected override void UpdateInput()
        {
            int tile = MousePos.tileIndex;
            // -1 means the pointer is over no tile; the previews then stay where they were and
            // clicks are ignored.
            if (tile == -1)
            {
                return;
            }

            _objectsGroup.position = Tile.GetPosition(tile);
            foreach (BlueprintPlacementBuilding building in _buildings)
            {
                building.visualizationInstance.transform.position = _objectsGroup.GetChildPosConsideringRotation(building.baseLocalPos);
            }

            if (Input.GetMouseButtonDown(0))
            {
                Build();
            }
        }

        protected override void _Update()
        {
        }

        private int RoadTile(ConnectivityTileData data)
        {
            // A road's stored position is a local offset; the group rotates and moves it, and the
            // tile under the result is used.
            return Tile.GetIndex(_objectsGroup.GetChildPosConsideringRotation(data.position));
        }

        /// <summary>
        /// Validates every part where the previews stand and the price of them all: true with the
        /// price when all can be built.
        /// </summary>
        private bool Validate(out double cost)
        {
            cost = 0;
            bool valid = true;
            foreach (BlueprintPlacementBuilding building in _buildings)
            {
                // Every count is zeroed before any part validates, so no building carries a count
                // over from an earlier pass.
                building.registeredModulesCount = 0;
            }

            foreach (BlueprintPlacementBuilding building in _buildings)
            {
                building.ValidatePlacement();
                // Using &= keeps checking after a failure, so every part still updates its
                // placement state and adds its cost.
                valid &= building.placementAllowed;
                cost += building.cost;
            }

            foreach (BlueprintPlacementBridge bridge in _bridges)
            {
                bridge.ValidatePlacement();
                valid &= bridge.isValid;
                cost += bridge.CalculateCost();
            }

            foreach (ConnectivityTileData data in _roads)
            {
                int tile = RoadTile(data);
                ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(data.networkName);
                // A missing network or an off-map tile ends validation at once as invalid, with
                // cost holding only what was summed so far.
                if (!network || !Tile.IsValid(tile))
                {
                    return false;
                }
                // Tiles that already carry this network need no check and cost nothing; only new
                // road tiles are validated and priced.
                if (!network.realityLayer.At(tile))
                {
                    valid &= network.realityLayer.ValidatePathPlacement(new List<int> { tile }, out string error);
                    cost += data.CalculateCost(true);
                }
            }

            return valid;
        }

        private void Build()
        {
            // Validation runs again at the click, with the previews where the pointer has just put
            // them.
            if (!Validate(out double cost))
            {
                UpdateTooltip(LocalizedTextTable.instance.cannotBuildHereError);
                return;
            }

            // The money check comes after validation, so an invalid spot reports the cannot-build
            // message even when the player also cannot pay.
            if (!Player.localPlayer.Get<IMoneyAgent>().CanPay(cost))
            {
                UpdateTooltip(LocalizedTextTable.instance.cannotAfford);
                return;
            }

            foreach (BlueprintPlacementBuilding building in _buildings)
            {
                building.registeredModulesCount = 0;
            }

            foreach (BlueprintPlacementBuilding building in _buildings)
            {
                // Parts are placed in list order, so each module comes after its owning building.
                building.Place();
            }

            foreach (ConnectivityTileData data in _roads)
            {
                int tile = RoadTile(data);
                ConnectivityNetworkLayer layer = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(data.networkName).realityLayer;
                // A tile already on the network is skipped and not charged, matching how Validate
                // priced it.
                if (layer.At(tile))
                {
                    continue;
                }

                layer.Place(tile, Player.localPlayer, data.connectivity);
                TierModule tierModule = layer.GetModule<TierModule>();
                if (tierModule)
                {
                    tierModule.SetTierPath(new List<int> { tile }, data.tier);
                }
                // Each new road tile is paid separately from the local player to the state's money
                // agent, under infrastructure construction and at the tile's world position.
                ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.Get<IMoneyAgent>(), State.instance.Get<IMoneyAgent>(), data.CalculateCost(true),
                    ManagerBehaviour<MoneyManager>.instance.infrastructureConstructionCategory, World.Pos(tile));
            }

            foreach (BlueprintPlacementBridge bridge in _bridges)
            {
                bridge.PlaceBridgeReality();
            }

            SimpleTooltip.CloseTooltip();
            StopMode();
        }
    }
}
