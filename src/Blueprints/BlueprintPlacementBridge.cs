/*
 * Places a single bridge taken from a blueprint. Its four stored points are turned into world
 * tiles through the objects group's rotation-aware child positions. ValidatePlacement checks tech,
 * tile validity and whether terrain and buildings allow an overpass, then generates a path into
 * _realityTiles and validates it. It caches the result along with the start and end tiles it
 * checked. PlaceBridge validates again only when those tiles have changed. On the reality layer it
 * lays the generated path and publishes a placement event, and PlaceBridgeReality then charges the
 * cost. On the preview layer it lays the four key tiles and tints them when the placement is
 * invalid.
 */
using BelnoTor;
using UnityEngine;

namespace Blueprints
{
    public class BlueprintPlacementBridge
    {
        private readonly BridgeData _bridgeData;
        public BridgeData bridgeData => _bridgeData;
        private BlueprintPlacementObjectsGroup _objectsGroup;

        private bool _isValid;
        public bool isValid => _isValid;

        /// <summary>
        /// The tiles the cached _isValid refers to; PlaceBridge compares against them to decide
        /// whether the group has moved since the last validation.
        /// </summary>
        private int _validatedStartTile;
        private int _validatedEndTile;

        private readonly ConnectivityNetwork _network;
        private readonly Material _invalidMaterial;
        private string _errorMessage;

        /// <summary>
        /// Reset at the start of every validation and set only when bridges and tunnels are still
        /// locked.
        /// </summary>
        public bool blockedBecauseMissingTech; 
        
        public BlueprintPlacementBridge(BridgeData bridgeData, BlueprintPlacementObjectsGroup objectsGroup)
        {
            _bridgeData = bridgeData;
            _objectsGroup = objectsGroup;
            // Looked up by network name and may be missing, which is why every placement path
            // checks _network first.
            _network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(_bridgeData.networkName);
            _invalidMaterial = BuildModes.BlueprintPlaceMode.instance.invalidObjectMaterial;
        }

        /// <summary>
        /// Filled by path generation and used for reality placement, the tier path, the placed-path
        /// event and the location of the payment.
        /// </summary>
        private System.Collections.Generic.List<int> _realityTiles = new System.Collections.Generic.List<int>();

        public void ValidatePlacement()
        {
            _realityTiles.Clear();
            int roadOneTile = GetStartTile();
            int roadTwoTile = GetEndTile();

            _validatedStartTile = roadOneTile;
            _validatedEndTile = roadTwoTile;

            // Both flags are reset before any early return, so a failed check never leaves the
            // previous result standing.
            blockedBecauseMissingTech = false; 
            
            _isValid = false;

            if (!Player.localPlayer.techTreeLogistics.tunnelsAndBridgesUnlocked)
            { 
                blockedBecauseMissingTech = true;
                return; 
            }

            if (!_network || !Tile.IsValid(roadOneTile) || !Tile.IsValid(roadTwoTile))
            {
                return;
            }

            WormholeType originalType;
            bool couldCrossroadsBecomeWormholes =
                ManagerBehaviour<OverpassManager>.instance.TerrainAndBuildingsAllowsOverpass(roadOneTile, roadTwoTile,
                    out originalType);

            // The bridge can be valid only when an overpass is allowed and the reported original
            // type is None; otherwise _isValid stays false.
            if (couldCrossroadsBecomeWormholes && originalType == WormholeType.None)
            {
                TunnelBridgeModule bridgeModule = _network.realityLayer.GetModule<TunnelBridgeModule>();
                if (!bridgeModule)
                {
                    return;
                }

                // If no path can be generated, _isValid stays false; otherwise the generated tiles
                // decide validity, and the reason for a failure goes into _errorMessage.
                if (OverpassManager.TryGeneratePath(bridgeModule, roadOneTile, roadTwoTile, _realityTiles))
                {
                    _isValid = OverpassManager.ValidatePlacement(_realityTiles, _network, out _errorMessage);
                }
            }
        }

        public void PlaceBridgePreview()
        {
            if (!_network)
            {
                return;
            }

            PlaceBridge(_network.previewLayer);
        }

        public void PlaceBridgeReality()
        {
            if (!_network)
            {
                return;
            }


            if (PlaceBridge(_network.realityLayer))
            {
                // Money is sent only for a positive cost, and only after PlaceBridge has reported
                // success.
                double cost = CalculateCost();
                if (cost > 0)
                {
                    // The transaction is located at the last tile of the generated path.
                    ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.money, State.instance.money,
                        cost,
                        ManagerBehaviour<MoneyManager>.instance.infrastructureConstructionCategory,
                        World.Pos(_realityTiles[_realityTiles.Count - 1]));
                }
            }

        }

        private bool PlaceBridge(ConnectivityNetworkLayer layer)
        {
            bool isReality = layer == _network.realityLayer;
            
            int roadOneTile = GetStartTile();
            int roadTwoTile = GetEndTile();

            // Validates again only when the group has moved or rotated so that the end tiles
            // differ from the ones last validated.
            if (_validatedStartTile != roadOneTile || _validatedEndTile != roadTwoTile)
            {
                ValidatePlacement();
            }

            // An invalid bridge is never built in reality, but its preview is still drawn.
            if (isReality && !_isValid)
            {
                return false;
            }

            bool isOneWay = _bridgeData.isOneWay;

            // An invalid preview is drawn as a two-way bridge whatever the stored setting.
            if (!_isValid)
            {
                isOneWay = false;
            }

            if (isReality)
            {
                OverpassManager.PlacePath(layer, _realityTiles, _bridgeData.tier, isOneWay);
            }
            else
            {
                // The preview uses the four key tiles in order (start, ramp start, ramp end, end)
                // rather than the generated path, and is skipped if any of them is off the map.
                var tiles = ListPool<int>.Get();
                tiles.Add(GetStartTile());
                tiles.Add(GetRampStartTile());
                tiles.Add(GetRampEndTile());
                tiles.Add(GetEndTile());
                
                bool allTilesAreValid = true;
                
                foreach (var tile in tiles)
                {
                    if (!Tile.IsValid(tile))
                    {
                        allTilesAreValid = false;
                    }
                }
                
                if (allTilesAreValid)
                {
                    OverpassManager.PlacePath(layer, tiles, _bridgeData.tier, isOneWay);    
                }
                
                ListPool<int>.Return(tiles);
            }

            // The tier is applied along _realityTiles on both layers, so on the preview it follows
            // the last generated path.
            TierModule tierModule = layer.GetModule<TierModule>();
            if (tierModule)
            {
                tierModule.SetTierPath(_realityTiles, _bridgeData.tier);
            }

            if (isReality)
            {
                GameActionPerformedEvent e =
                    new GameActionPerformedEvent(new PathPlacedGameAction(_realityTiles), Player.localPlayer);
                ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(e);
            }


            // isValid reads the same _isValid field; invalid previews are recoloured after they
            // have been placed.
            if (!isReality && !isValid)
            {
                SetPreviewToInvalidColor();
            }

            return true;
        }

        /// <summary>
        /// Recolours the main visualisation of the four key tiles and any additional visualisation
        /// on the tiles between the two ramps.
        /// </summary>
        private void SetPreviewToInvalidColor()
        {
            var tilesInBetween = ListPool<int>.Get();

            int rampOneTile = GetRampStartTile();
            int rampTwoTile = GetRampEndTile();
            int roadOneTile = GetStartTile();
            int roadTwoTile = GetEndTile();

            SetTileMainVisualizationMatToInvalid(rampOneTile, _network.previewLayer);
            SetTileMainVisualizationMatToInvalid(rampTwoTile, _network.previewLayer);
            SetTileMainVisualizationMatToInvalid(roadOneTile, _network.previewLayer);
            SetTileMainVisualizationMatToInvalid(roadTwoTile, _network.previewLayer);

            
            PathHelper.GetTilesInbetweenWormhole(rampOneTile, rampTwoTile, true, tilesInBetween);
            foreach (var tile in tilesInBetween)
            {
                if (_network.previewLayer.At(tile))
                {
                    var state = _network.previewLayer.GetVisualizationState(tile);
                    var extraObject = _network.previewLayer.viz.GetAdditionalVisualization(tile, state);
                    if (extraObject)
                    {
                        _objectsGroup.replaceMaterialHelper.ReplaceMaterial(extraObject, _invalidMaterial);
                    }
                }
            }
            
            ListPool<int>.Return(tilesInBetween);
        }

        private void SetTileMainVisualizationMatToInvalid(int tile, ConnectivityNetworkLayer networkLayer)
        {
            // Does nothing when the layer has no entry at the tile.
            if (!networkLayer.At(tile))
            {
                return;
            }

            var tileState = networkLayer.GetVisualizationState(tile);
            var mainObject = networkLayer.viz.GetMainVisualization(tile, tileState);
            if (mainObject)
            {
                _objectsGroup.replaceMaterialHelper.ReplaceMaterial(mainObject, _invalidMaterial);
            }
        }



        /// <summary>
        /// Worked out again on every call from the stored local position, so the result follows the
        /// group's current position and rotation.
        /// </summary>
        private int GetRampStartTile()
        {
            return Tile.GetIndex(_objectsGroup.GetChildPosConsideringRotation(_bridgeData.rampOnePos));
        }

        private int GetRampEndTile()
        {
            return Tile.GetIndex(_objectsGroup.GetChildPosConsideringRotation(_bridgeData.rampTwoPos));
        }

        private int GetStartTile()
        {
            return Tile.GetIndex(_objectsGroup.GetChildPosConsideringRotation(_bridgeData.roadOnePos));
        }

        private int GetEndTile()
        {
            return Tile.GetIndex(_objectsGroup.GetChildPosConsideringRotation(_bridgeData.roadTwoPos));
        }

        /// <summary>
        /// The cost comes from the bridge data alone and does not depend on where the bridge is
        /// placed.
        /// </summary>
        public double CalculateCost()
        {
            return _bridgeData.CalculateCost();
        }
    }
}
