/*
 * Guides the player to build one route on a connectivity network between tiles pathFrom and
 * pathTo. On activation it pathfinds that route once, stores its tiles in order as _validTiles,
 * draws it on a preview layer and places clickable indicators at the edges of already built
 * stretches. While active it trims proposed paths to route tiles and allows interaction only with
 * those indicators. After each placed path it checks with the vehicle pathfinder whether the
 * endpoints are connected, and rebuilds the indicators when they are not. OnCompleted clears the
 * preview and the indicators.
 */
using System.Collections.Generic;
using System.Linq;
using Automata;
using BelnoTor.InfoOverlay.Traders;
using UI;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace BelnoTor
{
    [TutorialObjectiveName("Place Path")]
    public class PlacePathTutorialObjective : TutorialObjective
    {
        [GameDataObjectProperty(typeof(ConnectivityNetwork))]
        public ConnectivityNetwork network;
        /// <summary>
        /// Name of the network layer the route preview is drawn on; InitializePathPreview throws if
        /// no layer has this name.
        /// </summary>
        public string previewLayerName = "Tutorial";
        /// <summary>
        /// Endpoints used by both the building pathfinder on activation and the vehicle pathfinder
        /// in CheckCompleted.
        /// </summary>
        public int pathFrom = -1;
        public int pathTo = -1;
        /// <summary>
        /// Written to the preview path as a byte, so values must lie within 0 to 255.
        /// </summary>
        public int tier = 1;
        public bool oneWay;
        public override bool canBeInterrupted => false;
        public bool deactivateBuildModeOnCompleted = false;

        /// <summary>
        /// Route tiles in order from pathFrom to pathTo; assigned only when the activation pathfind
        /// succeeds.
        /// </summary>
        private List<int> _validTiles;
        private ConnectivityNetwork _networkInstance;
        private ICollection<GameObject> _staticIndicators = new List<GameObject>();
        /// <summary>
        /// Tile pairs that already carry an indicator, so each segment gets at most one.
        /// </summary>
        private ICollection<Int2> _staticIndicatorTilePair = new HashSet<Int2>();
        private ConnectivityNetworkLayer _previewLayer;
        /// <summary>
        /// A path is accepted if it touches at least one route tile; for one-way routes, the route
        /// tiles it visits must also appear in route order. Example: with route [10,11,12], path
        /// [10,12] passes, while [12,11] fails because route index 1 follows index 2.
        /// </summary>
        public bool CanPlacePath(List<int> path)
        {
            if (!path.Any(tile => _validTiles.Contains(tile)))
            {
                return false;
            }

            if (oneWay)
            {
                // Starts below any index so the first route tile always passes; tiles off the
                // route are skipped and do not affect the ordering.
                int lastIndex = int.MinValue;
                foreach (int tile in path)
                {
                    int index = _validTiles.IndexOf(tile);
                    if (index < 0)
                    {
                        continue;
                    }

                    if (index < lastIndex)
                    {
                        return false;
                    }

                    lastIndex = index;
                }
            }

            return true;
        }

        public override void OnActivated()
        {
            base.OnActivated();

            // Falls back to the network named Road when none is configured.
            string networkName = network != null ? network.networkName : "Road";
            _networkInstance = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(networkName);

            // The route is chosen once here; later changes to the world do not alter _validTiles.
            var path = _networkInstance.buildingPathfinder.FindPath(pathFrom, pathTo);
            if (!path.wasFound)
            {
                // Path couldn't be found => which means that _validTiles is not initialized
                Debug.LogErrorFormat("Can't find path between {0} and {1} in tutorial objective {2}.", pathFrom, pathTo, guid);
                return;
            }
            
            _validTiles = new List<int>(path.tiles);

            // Both helpers read _validTiles, so they run only after it is assigned.
            InitializePathPreview();
            UpdateStaticIndicators();
        }
        
        public override void OnCompleted()
        {
            _previewLayer.RemoveAllTiles();

            if (deactivateBuildModeOnCompleted)
            {
                EditMode.StopEditModes();
            }
            ClearStaticIndicators();

            base.OnCompleted();
        }

        /// <summary>
        /// Drops every tile not on the route, walking backwards so that RemoveAt does not shift
        /// entries still to be visited.
        /// </summary>
        public override void RemoveInvalidPathTiles(IList<int> path)
        {
            base.RemoveInvalidPathTiles(path);

            for (var i = path.Count - 1; i >= 0; i--)
            {
                var tile = path[i];
                if (!_validTiles.Contains(tile))
                {
                    path.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Only indicator objects made by AddStaticIndicator count as interactable.
        /// </summary>
        public override bool CanInteractWith(GameObject targetGameObject)
        {
            return _staticIndicators.Contains(targetGameObject);
        }

        /// <summary>
        /// Checks after each placed path: the vehicle pathfinder, with all options cleared, must
        /// connect pathFrom and pathTo.
        /// </summary>
        public override bool CheckCompleted(object action)
        {
            if (!(action is PathPlacedGameAction)) return false;

            // Options are cleared on a clone rather than on the network's standard arguments
            // themselves.
            var args = _networkInstance.vehiclePathfinder.standardArguments.Clone();
            args.options = PathfinderOptions.NONE;

            var path = _networkInstance.vehiclePathfinder.FindPath(pathFrom, pathTo, args);
            if (!path.wasFound)
            {
                // Update as soon as a path is lost.
                UpdateStaticIndicators();
            }

            return path.wasFound;
        }

        #region Path Preview

        private void InitializePathPreview()
        {
            // First throws if no layer carries previewLayerName.
            _previewLayer = _networkInstance.layers.First(layer => layer.name == previewLayerName);
            // ToList hands the layer a separate list, so the layer does not hold _validTiles
            // itself.
            _previewLayer.PlacePath(_validTiles.ToList(), owner: null);

            var tierModule = _previewLayer.GetModule<TierModule>();
            // The tier and one-way modules are optional on the layer, and each is skipped when
            // absent.
            tierModule?.SetTierPath(_validTiles, (byte) tier, null);

            if (oneWay)
            {
                OneWayTraversabilityModule module = _previewLayer.GetModule<OneWayTraversabilityModule>();
                module?.MakePathOneWay(_validTiles, Player.localPlayer);
            }

            _previewLayer.viz.ResetColorOverride();
        }

        #endregion

        #region Path Indicators
        // Objects that can interact with the tutorial in the world (such as a road)..

        private void UpdateStaticIndicators()
        {
            // Rebuilds everything on each call. Scans consecutive route pairs (a, b): a stretch
            // starts at a built tile, and ends where the next tile is unbuilt or unconnected, or
            // at the last tile. Indicators go on the segment just before and just after each
            // stretch. Example: route [1,2,3,4,5] with only 2 and 3 built and connected gives a
            // stretch over indices 1 to 2, so indicators mark (1,2) and (3,4).
            ClearStaticIndicators();

            // Find all incomplete path tiles.
            ConnectivityNetworkLayer realityLayer = _networkInstance.realityLayer;

            var lastMissingSubPathStart = -1;
            var lastMissingSubPathEnd = -1;
            // Each step reads pair j, j+1, so a route of zero or one tile yields no indicators.
            for (var j = 0; j < _validTiles.Count - 1; j++)
            {
                var a = _validTiles[j];
                var b = _validTiles[j + 1];

                // Create an object in the middle of the missing segment.
                if (realityLayer.At(a) && lastMissingSubPathStart == -1)
                {
                    lastMissingSubPathStart = j;
                }

                // A sub-path has started, check whether it ended or continues.
                if (lastMissingSubPathStart != -1)
                {
                    // Path ended:
                    if (!realityLayer.At(b) || !realityLayer.IsConnected(a,b))
                    {
                        lastMissingSubPathEnd = j;
                    }
                    // End of path:
                    else if (j + 1 == _validTiles.Count - 1 && realityLayer.IsConnected(a,b))
                    {
                        lastMissingSubPathEnd = j + 1;
                    }
                }
                // End of path has been missed, no sub-path was started.
                else if (j + 1 == _validTiles.Count - 1 && realityLayer.At(b))
                {
                    // The last tile is built but no open stretch reached it, so it is treated as a
                    // one-tile stretch and only the segment before it gets an indicator.
                    lastMissingSubPathStart = lastMissingSubPathEnd = j + 1;
                }

                // Create an indicator if we have a missing sub-path.
                if (lastMissingSubPathStart != -1 && lastMissingSubPathEnd != -1)
                {
                    // Add a preview on tile *before* the sub-path.
                    if (lastMissingSubPathStart > 0)
                    {
                        AddStaticIndicator(_validTiles[lastMissingSubPathStart - 1], _validTiles[lastMissingSubPathStart]);
                    }

                    // Add a preview on tile *after* the sub-path.
                    if (lastMissingSubPathEnd < _validTiles.Count - 1)
                    {
                        AddStaticIndicator(_validTiles[lastMissingSubPathEnd], _validTiles[lastMissingSubPathEnd + 1]);
                    }

                    // Reset the sub-path numbers to allow for new sub-paths to be tracked.
                    lastMissingSubPathStart = lastMissingSubPathEnd = -1;
                }
            }
        }

        private void ClearStaticIndicators()
        {
            foreach (GameObject staticIndicator in _staticIndicators)
            {
                Destroy(staticIndicator);
            }
            _staticIndicators.Clear();
            _staticIndicatorTilePair.Clear();
        }

        /// <summary>
        /// Places an empty object carrying a StaticTutorialObjectiveTarget, which matches any
        /// objective, midway between the two tile centres.
        /// </summary>
        private void AddStaticIndicator(int from, int to)
        {
            var tileCombo = new Int2(from, to);
            // A segment can be reached as the after-segment of one stretch and again as the
            // before-segment of the next; this check keeps a single indicator for it.
            if (_staticIndicatorTilePair.Contains(tileCombo))
            {
                return;
            }

            // Names are numbered from 01 by the current indicator count.
            var go = new GameObject($"Tutorial Path Indicator {_staticIndicators.Count + 1:00}");
            go.AddComponent<StaticTutorialObjectiveTarget>();

            // Connection location:
            var centerFrom = Tile.GetPositionTileCenter(to);
            var centerTo = Tile.GetPositionTileCenter(from);
            var position = 0.5f * (centerFrom + centerTo);
            var heightFrom = World.Height.GetHeightFloatTile(from);
            var heightTo = World.Height.GetHeightFloatTile(to);
            // The y of the averaged tile centres is replaced by the mean of the two tile heights.
            position.y = 0.5f * (heightFrom + heightTo);
            go.transform.position = position;
            
            _staticIndicators.Add(go);
            _staticIndicatorTilePair.Add(tileCombo);
        }

        #endregion
    }
}
