using System.Collections.Generic;
using BelnoTor;
using Blueprints.BlueprintWorkshopUploader;
using UnityEngine;

namespace Blueprints.BuildModes
{
    /// <summary>
    /// Making a blueprint from a selection of the local player's buildings and roads: a drag of the
    /// pointer selects the buildings, road tiles and bridges in its rectangle, and Save writes them
    /// as a blueprint unless the selection is empty or over the limits.
    /// </summary>
    public class BlueprintCreateMode : EditMode
    {
        public static BlueprintCreateMode instance { get; private set; }

        public readonly BlueprintCreationData creationData = new BlueprintCreationData();

        private int _startTile = -1;
        private int _endTile = -1;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        /// <summary>
        /// Only the local player's own modules go into a blueprint.
        /// </summary>
        public static bool ModuleAllowedForBlueprint(Module module)
        {
            return module && module.building && Equals(module.building.GetOwner(), Player.localPlayer);
        }

        protected override void UpdateInput()
        {
            if (Input.GetMouseButton(0))
            {
                if (_startTile == -1)
                {
                    _startTile = MousePos.tileIndex;
                }
                _endTile = MousePos.tileIndex;
            }
            else if (_startTile != -1)
            {
                if (_endTile != -1)
                {
                    Select(_startTile, _endTile);
                }
                _startTile = -1;
            }
        }

        protected override void _Update()
        {
        }

        /// <summary>
        /// The selection becomes what stands in the rectangle between the two tiles.
        /// </summary>
        public void Select(int tile1, int tile2)
        {
            creationData.Clear();
            var tiles = new HashSet<int>();
            Tile.GetAllTilesRect(tile1, tile2, tiles);

            foreach (Building building in Player.localPlayer.buildings)
            {
                if (tiles.Contains(building.tile))
                {
                    creationData.buildings.Add(building);
                }
            }

            var tileDataHelper = new ConnectivityTileDataHelper();
            var bridgeDataHelper = new BridgeDataHelper();
            foreach (int tile in tiles)
            {
                List<BridgeData> bridges = bridgeDataHelper.GetDataForTile(tile);
                List<ConnectivityTileData> tileData = tileDataHelper.GetDataForTileIgnoringModules(tile);
                foreach (BridgeData bridge in bridges)
                {
                    if (!creationData.bridges.Contains(bridge))
                    {
                        creationData.bridges.Add(bridge);
                    }
                }

                // Tiles under a bridge belong to the bridge, not to the roads.
                if (bridges.Count == 0 && tileData.Count > 0)
                {
                    creationData.connectivityTiles.Add(tile);
                    creationData.connectivityTilesData.AddRange(tileData);
                }
                ListPool<BridgeData>.Return(bridges);
                ListPool<ConnectivityTileData>.Return(tileData);
            }
        }

        /// <summary>
        /// Saves the selection as a blueprint of the given name; null, and nothing saved, when the
        /// selection is empty or over the building or tile limits.
        /// </summary>
        public Blueprint Save(string name)
        {
            if (creationData.IsEmpty() || creationData.MaxAmountExceeded())
            {
                Debug.Log("Blueprint not saved: " + creationData.selectedBuildingsAmountString + "/" + creationData.maxBuildingsAmountString +
                    " buildings, " + creationData.selectedTilesAmountString + "/" + creationData.maxTilesAmountString + " tiles");
                return null;
            }

            creationData.name = name;
            Blueprint blueprint = Blueprint.Create(creationData);
            BlueprintsSaveLoad.Save(blueprint);
            return blueprint;
        }
    }
}
