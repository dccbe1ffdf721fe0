/*
 * Build mode for drawing a connectivity network path between two tiles. Prepare must run before
 * the mode starts, and PrepareAndStartMode does stop, prepare, start in order. Prepare caches the
 * network's modules, wraps its build pathfinder graph with this class's cost and connection
 * callbacks, clones the standard pathfinder arguments and adds a turn penalty when additionalCost
 * lists the network. Each frame, UpdateInput fixes the start tile on press, uses the hovered tile
 * as the end, re-runs the pathfinder when either changes and draws the fixed-up path on the
 * preview layer; the base class then validates and prices it. Release triggers Finish, which pays,
 * places the path on the reality layer and dispatches a PathPlacedGameAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public class BuildModeConnectivityNetwork : BuildMode
    {
        /// <summary>
        /// Backing field for instance, searched for in the scene while unset.
        /// </summary>
        private static BuildModeConnectivityNetwork _instance;

        public static BuildModeConnectivityNetwork instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<BuildModeConnectivityNetwork>();
                }
                return _instance;
            }
        }

        [Header("Debug")]
        public int startTile = -1;
        public int endTile = -1;

        public ConnectivityNetwork network;
        /// <summary>
        /// Turn penalties per network, matched to the current network by name, ignoring case.
        /// </summary>
        public List<AdditionalCostOptions> additionalCost;
        /// <summary>
        /// Entry for the current network, or null. When it is null, no additional cost function is
        /// installed and IsTurn is never reached.
        /// </summary>
        private AdditionalCostOptions _currentAdditionalCostOptions;

        public Color errorColor;
        [GameDataObjectProperty(typeof(InputButton))]
        public InputButton reverseRoadIterationButton;
        public Texture2D changeDirectionCursor;

        [SerializeField]
        protected bool _pointerDown;

        /// <summary>
        /// Latest pathfinder result. It is returned to Pathfinding.pathPool before a new search
        /// replaces it.
        /// </summary>
        private Path path;
        private PathfinderInstance pathfinderWrap;
        private WorldJITPathfinderGraph pathfinderGraphWrap;

        private TierModule tierComponentReality;
        private TierModule tierComponentPreview;
        private TunnelBridgeModule tunnelBridgeReality;
        private OneWayTraversabilityModule oneWayTraversabilityModule;

        /// <summary>
        /// Tech unlock state captured in Prepare and used by the pathfinder callbacks. UpdateInput
        /// reads the live value for DISABLE_NON_ADJACENT instead.
        /// </summary>
        private bool _bridgesAvailable;
        private WorldWater _water;

        public int tier;
        public bool oneWay;
        public string networkName;
        public bool debugUseAiPathfinder;

        private ITechTreeLogistics techTreeLogistics
        {
            get
            {
                return Player.localPlayer.Get<ITechTreeLogistics>();
            }
        }

        /// <summary>
        /// Defaults to on and is applied to each new argument set in Prepare.
        /// </summary>
        private bool _multithreadedPathfinding = true;

        private PathfinderArguments _pathfinderArguments;

        protected override string billDescription
        {
            get
            {
                return "Built " + network.networkName + " network tiles";
            }
        }

        public void Prepare(ConnectivityNetwork network, string networkName, int tier, bool oneWay)
        {
            // Without a network or a reality layer, Prepare changes nothing and the previous setup
            // stays.
            if (!network || !network.realityLayer)
            {
                return;
            }

            this.network = network;
            this.networkName = networkName;
            this.tier = tier;
            this.oneWay = oneWay;

            GetNetworkComponents(out tierComponentReality, out tierComponentPreview, out tunnelBridgeReality);

            // The wrapper sends cost and neighbour queries through GetBuildPathfinderCost and
            // GetBuildPathfinderAdditionalConnections. Both fall back to the network's own build
            // graph.
            pathfinderGraphWrap = new WorldJITPathfinderGraph(GetBuildPathfinderCost, GetBuildPathfinderAdditionalConnections, this.network.realityLayer.adjacentDirsI);

            // Cloned so that the turn cost and threading flags set below stay off the network's
            // standard arguments.
            _pathfinderArguments = this.network.realityLayer.buildPathfinder.standardArguments.Clone();

            _currentAdditionalCostOptions = null;
            foreach (var options in additionalCost)
            {
                // The first matching entry wins.
                if (string.Equals(this.network.networkName, options.network.networkName, StringComparison.OrdinalIgnoreCase))
                {
                    _currentAdditionalCostOptions = options;
                    break;
                }
            }
            if (_currentAdditionalCostOptions != null)
            {
                _pathfinderArguments.additionalCostFnc = GetBuildPathfinderAdditionalCost;
            }

            // Reapplies the stored threading choice to the newly cloned arguments.
            SetMultithreadedPathfindingActive(_multithreadedPathfinding);

            pathfinderWrap = new PathfinderInstance(this.network.realityLayer.buildPathfinder.pathfinder, pathfinderGraphWrap, _pathfinderArguments, null, this.network.realityLayer.GetBuildPathfinderAdditionalCost);

            _bridgesAvailable = techTreeLogistics.tunnelsAndBridgesUnlocked;

            _water = World.Water;
        }

        public void SetMultithreadedPathfindingActive(bool value)
        {
            // Before the first Prepare there are no arguments, and the requested value is not
            // stored either.
            if (_pathfinderArguments == null)
            {
                return;
            }

            _multithreadedPathfinding = value;
            if (_multithreadedPathfinding)
            {
                _pathfinderArguments.options |= PathfinderOptions.MULTITHREADED;
                _pathfinderArguments.useCustomThreadForMultithreaded = true;
            }
            else
            {
                _pathfinderArguments.options &= ~PathfinderOptions.MULTITHREADED;
                _pathfinderArguments.useCustomThreadForMultithreaded = false;
            }
        }

        public void PrepareAndStartMode(ConnectivityNetwork network, string networkName, int tier, bool oneWay)
        {
            // Stopping first lets OnDisable clear the old network's preview and endpoints before
            // the new one is set.
            StopModeIfRunning();
            Prepare(network, networkName, tier, oneWay);
            StartMode();
        }

        public override void OnEnable()
        {
            base.OnEnable();

            InputManager.instance.SetBlockHandler(InputManager.defaultBlocker, reverseRoadIterationButton);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            if (network && network.previewLayer)
            {
                // Removes any error tint so the preview layer is left in its normal colour.
                network.previewLayer.viz.ResetColorOverride();
            }
            SimpleTooltip.CloseTooltip();
            startTile = -1;
            endTile = -1;
            path = null;
            ClearPreviews();
            network = null;
            // Restores the default cursor, which UpdateCursor may have replaced.
            UnityCursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

            InputManager.instance.RemoveBlockHandler(InputManager.defaultBlocker, reverseRoadIterationButton);
        }

        public override void Update()
        {
            // Until Prepare has set a complete network, the whole update is skipped, base
            // included.
            if (!network || !network.realityLayer || !network.previewLayer)
            {
                return;
            }
            UpdateCursor();
            base.Update();
        }

        private void UpdateCursor()
        {
            // While a multithreaded search is still running, the cursor stays as it is.
            if (_multithreadedPathfinding && path != null && !path.isReady)
            {
                return;
            }
            // Networks without a one-way module never show the change-direction cursor.
            if (!network.realityLayer.GetModule<OneWayTraversabilityModule>())
            {
                return;
            }
            // While dragging over a finished path, the change-direction cursor shows only if every
            // tile of the path is already a one-way tile. Otherwise only the hovered tile decides.
            if (path != null && path.isReady && _pointerDown)
            {
                foreach (int tile in path.tiles)
                {
                    if (!IsTileValidOneWay(tile))//not valid
                    {
                        UnityCursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                        return;
                    }
                }
                UnityCursor.SetCursor(changeDirectionCursor, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                if (IsTileValidOneWay(MousePos.tileIndex))
                {
                    UnityCursor.SetCursor(changeDirectionCursor, Vector2.zero, CursorMode.Auto);
                }
                else
                {
                    UnityCursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                }
            }
        }

        private bool IsTileValidOneWay(int tile)
        {
            // A tile qualifies only if it is already on the reality layer and marked one-way.
            return network.realityLayer.At(tile) && oneWayTraversabilityModule.IsOneWayTile(tile);
        }

        protected override bool IsBuildingRequested()
        {
            // Building happens on release: both ends are set and the button is no longer down.
            return startTile != -1 && endTile != -1 && !_pointerDown;
        }

        protected override bool Validate(out string str)
        {
            // Set to empty rather than null, so silent failures still take BuildMode's error
            // branch and tint the preview invalid.
            str = string.Empty;
            if (path == null || !path.wasFound)
            {
                return false;
            }

            //check if the path is valid for the tutorial mission
            if (!ManagerBehaviour<TutorialManager>.instance.CanPlacePath(path.tiles))
            {
                return false;
            }

            //check that every bridge on the path is connected to its exit
            for (int i = 0; i < path.tiles.Count; ++i)
            {
                int exit;
                // For example, with tiles [a, b, e] where b is a bridge whose exit is e, b sits at
                // i = 1 and the next tile is e, so the check passes. A bridge whose exit is
                // neither neighbour in the path fails it.
                if (tunnelBridgeReality.TryGetBridgeExit(path.tiles[i], out exit))
                {
                    //is there a connection between the exit and the intermediate node, or bridge(s) and the exit node?
                    bool connectedToNextNode = i < path.tiles.Count - 1 && path.tiles[i + 1] == exit;
                    bool connectedToPreviousNode = i > 0 && path.tiles[i - 1] == exit;
                    if (!(connectedToNextNode || connectedToPreviousNode))
                    {
                        str = GetGenericError(path.tiles[0], path.tiles[path.tiles.Count - 1]);
                        return false;
                    }
                }
            }

            // The regional check runs only if the layer accepts the placement, and each check may
            // overwrite str.
            return network.realityLayer.ValidatePathPlacement(path.tiles, out str) && CheckConnectivityNetworkRegionalRequirements(network, path.tiles, out str);
        }

        public string GetGenericError(int start, int end)
        {
            // Error text naming the coordinates of the path's first and last tiles.
            return string.Format(LocalizedTextTable.instance.cannotConnectError, Tile.GetCoordinateString(start), Tile.GetCoordinateString(end));
        }

        protected override void _Update()
        {
            // Waits for a multithreaded search to finish before judging anything.
            if (_multithreadedPathfinding && path != null && !path.isReady)
            {
                return;
            }
            // On release with a path that no longer validates, both ends are reset so the next
            // drag starts fresh, and the base update is skipped for this frame.
            if (IsBuildingRequested() && !Validate(out _))
            {
                startTile = endTile = -1;
                return;
            }

            base._Update();
        }

        protected override void UpdatePreview(bool valid)
        {
            if (_multithreadedPathfinding && path != null && !path.isReady)
            {
                return;
            }

            // valid here comes from BuildMode and means the player can afford the path.
            if (valid)
            {
                network.previewLayer.viz.ResetColorOverride();
            }
            else
            {
                network.previewLayer.viz.SetColorOverride(errorColor);
            }
        }

        protected override void UpdateTooltipMessage(double buildCost)
        {
            if (_multithreadedPathfinding && path != null && !path.isReady)
            {
                return;
            }

            // Only reached after Validate succeeded, so path holds a found path. The text shows
            // its tile count, the cost and the network name.
            UpdateTooltip(string.Format(LocalizedTextTable.instance.placingPath, path.tiles.Count, Currency.ToString(buildCost, CurrencyFormat.AUTO), networkName));
        }

        protected override double GetBuildCost()
        {
            if (path == null || !path.wasFound)
            {
                return 0;
            }
            // Bridge and tunnel tiles are priced apart. For example, a path cost of 100 with 30 of
            // tunnel cost, a tier multiplier of 2, a network multiplier of 1 and a wormhole
            // multiplier of 1.5 gives (100−30)·2·1 = 140, plus 30·2·1.5 = 90, which is 230 before
            // the upgrade cost is added.
            var cost = network.realityLayer.GetPathCost(path.tiles);
            //wormhole-like pricing for bridges
            if (tierComponentReality != null)
            {
                double tunnelCost = 0;
                if (tunnelBridgeReality != null)
                {
                    tunnelCost = tunnelBridgeReality.GetPathCost(path.tiles);
                    cost -= tunnelCost;
                }
                cost *= tierComponentReality.GetCostMultiplier(tier) * techTreeLogistics.GetNetworkCostMultiplier(network, tier);
                if (tunnelBridgeReality != null)
                {
                    cost += tunnelCost * tierComponentReality.GetCostMultiplier(tier) * techTreeLogistics.GetWormholeCostMultiplier();
                }

                cost += tierComponentReality.GetUpgradeCost(path.tiles, tier);
            }
            // The final cost is never negative.
            cost = Math.Max(cost, 0);

            return cost;
        }

        protected override void Finish()
        {
            if (path == null || !path.wasFound)
            {
                return;
            }
            // The preview tiles are removed before the real tiles are placed.
            ClearPreviews();
            SimpleTooltip.CloseTooltip();

            ManagerBehaviour<TutorialManager>.instance.RemoveInvalidPathTiles(path.tiles);

            double buildCost = GetBuildCost();
            // A zero cost skips payment. Otherwise money moves from the local player to the state
            // as building construction, at the world position of the path's last tile.
            if (buildCost > 0)
            {
                ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.Get<IMoneyAgent>(), State.instance.Get<IMoneyAgent>(), buildCost, ManagerBehaviour<MoneyManager>.instance.buildingConstructionCategory, World.Pos(path.tiles[path.tiles.Count - 1]));
            }

            if (ManagerBehaviour<AudioManager>.instance)
            {
                // One audio call comes before placement and one after; each needs an AudioManager.
                ManagerBehaviour<AudioManager>.instance.PrePlayConnectivityNetworkClip(network, path.tiles, tier, oneWay);
            }

            PlacePathAndSetTraversability(network.realityLayer);
            // Only the ends are cleared; path is still read below for audio and the dispatched
            // event.
            startTile = endTile = -1;

            if (ManagerBehaviour<AudioManager>.instance)
            {
                ManagerBehaviour<AudioManager>.instance.PlayConnectivityNetworkClip(network, path.tiles, tier, oneWay);
            }

            GameActionPerformedEvent gameEvent = new GameActionPerformedEvent(new PathPlacedGameAction(path.tiles), Player.localPlayer);
            ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(gameEvent);
        }

        private bool CanPlaceTileAt(int tile)
        {
            if (ManagerBehaviour<World>.instance.block.IsBlocked(MousePos.tileIndex, BlockReason.CantBuildNetwork))
            {
                return false;
            }
            // A tile held by another network that cannot be demolished blocks placement; the
            // network being built never blocks itself.
            foreach (ConnectivityNetwork net in ManagerBehaviour<ConnectivityNetworkManager>.instance.networkEntities)
            {
                if (net != network && net.At(tile) && !net.canBeDemolished)
                {
                    return false;
                }
            }
            return true;
        }

        protected override void UpdateInput()
        {
            // Computed first because IsBuildingRequested and UpdateCursor read it this frame.
            _pointerDown = Input.GetMouseButton(0) && !Utils.IsPointerOverUI();
            bool wasSpiral = false;

            // Flipping reverse iteration changes the pathfinder's own arguments and forces a new
            // search even when the ends have not moved.
            if (InputManager.GetButtonDown(reverseRoadIterationButton))
            {
                var setting = pathfinderWrap.standardArguments;
                setting.reverseIteration = !setting.reverseIteration;
                wasSpiral = true;
            }
            if (startTile == -1)
            {
                // The start is fixed only by a press over a placeable tile.
                if (_pointerDown && CanPlaceTileAt(MousePos.tileIndex))
                    startTile = MousePos.tileIndex;
            }
            endTile = MousePos.tileIndex;

            // On an unplaceable end tile, the current path is invalidated rather than searched
            // again; with no path, nothing happens.
            if (!CanPlaceTileAt(endTile))
            {
                path?.ForceInvalidation();
            }
            else
            {
                // Before the first press, the search runs from the hovered tile to itself.
                var start = startTile != -1 ? startTile : endTile;
                // Searches only when an endpoint changed or iteration was flipped, not on every
                // frame.
                if (path == null || path.start != start || path.target != endTile || wasSpiral)
                {
                    //jump 'overpasses' are allowed
                    if (techTreeLogistics.tunnelsAndBridgesUnlocked)
                    {
                        pathfinderWrap.standardArguments.options &= ~PathfinderOptions.DISABLE_NON_ADJACENT;
                    }
                    else //but need to be unlocked first
                    {
                        pathfinderWrap.standardArguments.options |= PathfinderOptions.DISABLE_NON_ADJACENT;
                    }

                    if (path != null)
                    {
                        // The old path goes back to the pool before it is replaced.
                        Pathfinding.pathPool.Return(path);
                    }
                    path = pathfinderWrap.FindPath(start, endTile);
                }
            }

            // Every frame with a found path, the preview is rebuilt from scratch: overpass fix,
            // clear, place, then tier.
            if (path?.wasFound ?? false)
            {
                path = FixOverpassConnectivity(path);
                ClearPreviews();
                PlacePathAndSetTraversability(network.previewLayer);

                if (tierComponentPreview != null)
                {
                    tierComponentPreview.SetTierPath(path.tiles, (byte)tier);
                }
            }
        }

        private void PlacePathAndSetTraversability(ConnectivityNetworkLayer layer)
        {
            // Used for both the preview and the real placement, and always places the current path
            // field.
            ConnectivityUtils.PlacePath(layer, path.tiles, tier, false, Player.localPlayer);
            if (oneWay)
            {
                layer.MakePathOneWay(path.tiles, Player.localPlayer);
            }
            else
            {
                layer.MakePathTwoWay(path.tiles, Player.localPlayer);
            }
        }

        //inserts the missing approach tile before an overpass jump that does not start in a straight line
        private Path FixOverpassConnectivity(Path path)
        {
            // A jump i→i+1 that is neither adjacent nor an existing bridge or tunnel must be
            // entered in line. This holds when the step from the previous tile to i points the
            // same way as the jump. If it does not, the tile one step from i toward the target is
            // inserted and the jump then starts from it. Because Count is read on each loop, the
            // new tile is checked next and passes. If an overpass from the new tile is not
            // allowed, the path is invalidated.
            if (path.wasFound)
            {
                for (int i = 1; i < path.tiles.Count - 1; i++)
                {
                    // A bridge or tunnel already built is crossed from its end whatever the approach.
                    if (!Tile.IsAdjacent(path.tiles[i], path.tiles[i + 1]) && !(tunnelBridgeReality.TryGetBridgeOrTunnelExit(path.tiles[i], out int exit) && exit == path.tiles[i + 1]))
                    {
                        int original = path.tiles[i];
                        int target = path.tiles[i + 1];
                        var dirFromTarget = Tile.GetDirectionNonAdjacent(target, original);
                        if (Tile.GetDirection(original, path.tiles[i - 1]) != dirFromTarget)
                        {
                            int newNode = Tile.Move(original, Tile.InvertDirection(dirFromTarget));
                            if (ManagerBehaviour<OverpassManager>.instance.TerrainAndBuildingsAllowsOverpass(newNode, target))
                            {
                                path.tiles.Insert(i + 1, newNode);
                            }
                            else
                            {
                                path.ForceInvalidation();
                            }
                        }
                    }
                }
            }
            return path;
        }

        protected override object GetGameAction()
        {
            if (path == null || !path.wasFound)
            {
                return null;
            }
            return new PathPlacedGameAction(path.tiles);
        }

        private void GetNetworkComponents(out TierModule tierComponentReality, out TierModule tierComponentPreview, out TunnelBridgeModule tunnelBridgeReality)
        {
            // Also sets the oneWayTraversabilityModule field directly, since it has no out
            // parameter.
            tierComponentReality = network.realityLayer.GetComponent<TierModule>();
            tierComponentPreview = network.previewLayer.GetComponent<TierModule>();
            tunnelBridgeReality = network.realityLayer.GetComponent<TunnelBridgeModule>();
            oneWayTraversabilityModule = network.realityLayer.GetComponent<OneWayTraversabilityModule>();
        }

        protected void ClearPreviews()
        {
            // Null-conditionals because OnDisable calls this, and network may never have been
            // prepared.
            network?.previewLayer?.RemoveAllTiles();
        }

        public bool CheckConnectivityNetworkRegionalRequirements(ConnectivityNetwork network, int tile, out string error)
        {
            error = string.Empty;

            // Without a PermitManager every tile fails, with an empty error.
            if (!ManagerBehaviour<PermitManager>.instance)
            {
                return false;
            }

            //check if the logistical network is restricted
            if (network.requiredPermit && !ManagerBehaviour<PermitManager>.instance.OwnsPermitForTile(Player.localPlayer, tile, network.requiredPermit))
            {
                error = LocalizedTextTable.instance.logisticalPermitRequiredError;
                return false;
            }

            return true;
        }

        public bool CheckConnectivityNetworkRegionalRequirements(ConnectivityNetwork network, IEnumerable<int> tiles, out string error)
        {
            error = string.Empty;

            // Stops at the first failing tile and keeps that tile's error.
            foreach(int tile in tiles)
            {
                if (!CheckConnectivityNetworkRegionalRequirements(network, tile, out error))
                {
                    return false;
                }
            }

            return true;
        }

        protected virtual void GetBuildPathfinderAdditionalConnections(int tile, List<int> connections)
        {
            // Until an end tile exists, no jumps are offered, and the network's own connections
            // are skipped too.
            if (endTile < 0)
            {
                return;
            }
            if (_bridgesAvailable)//allow jumps?
            {
                byte dir = Tile.GetDirectionNonAdjacent(endTile, tile);
                // Only directions up to 3 are handled. target starts one step from endTile toward
                // tile, and original one step from tile toward endTile. A jump is tried only if an
                // overpass from tile to target is allowed but not from original.
                if (dir <= 3)
                {
                    int target = Tile.Move(endTile, dir);
                    int original = Tile.Move(tile, Tile.InvertDirection(dir));
                    //bridges (even indirect ones) cannot start from water
                    if (ManagerBehaviour<OverpassManager>.instance.TerrainAndBuildingsAllowsOverpass(tile, target)
                        && !ManagerBehaviour<OverpassManager>.instance.TerrainAndBuildingsAllowsOverpass(original, target))
                    {
                        int previousTile = target;
                        int distanceToTile = Tile.AxisDistance(tile, target);
                        // Walks away from endTile, stopping at the first tile an overpass from
                        // tile cannot reach; the tile before it becomes the landing. With an axis
                        // distance of 5, the body runs at most five times. If it never breaks,
                        // distanceToTile ends at 0 and nothing is added.
                        do
                        {
                            // if an overpass is no longer allowed, we are not over a building/water anymore (-> valid bridge end!)
                            previousTile = target;
                            target = Tile.Move(target, dir);
                            if (!ManagerBehaviour<OverpassManager>.instance.TerrainAndBuildingsAllowsOverpass(tile, target))
                            {
                                break;
                            }
                        }
                        while (--distanceToTile > 0);
                        if (distanceToTile > 0 && Tile.Distance(previousTile, tile) > ManagerBehaviour<OverpassManager>.instance.minOverpassLength)
                        {
                            connections.Add(previousTile);
                        }
                    }
                }
            }
            // The network's own connections are always appended after any jump.
            network.realityLayer.buildPathfinderGraph.addConnectionsFnc(tile, connections);
        }

        protected virtual int GetBuildPathfinderCost(int from, int to)
        {
            // Without bridges, non-adjacent steps and steps touching water cost int.MaxValue;
            // everything else uses the network's own cost.
            if (!_bridgesAvailable)
            {
                if (!Tile.IsAdjacent(from, to) || _water.IsWater(from) || _water.IsWater(to))
                {
                    return int.MaxValue;
                }
            }
            return network.realityLayer.buildPathfinderGraph.costFnc(from, to);
        }

        private int GetBuildPathfinderAdditionalCost(int fromTile, int toTile, int approachedFromTile, AStarOpenListNode node)
        {
            // Installed only when a turn penalty applies; a straight step adds 0.
            if (!IsTurn(approachedFromTile, toTile))
            {
                return 0;
            }
            return _currentAdditionalCostOptions.turnCostPenalty;
        }

        /// <summary>
        /// Compares the tile approached from with the destination. In Direct mode, (0,0)→(1,1)
        /// differs on both axes and is a turn, while (0,0)→(2,0) is not. In Diagonal mode, an
        /// offset of exactly 2 on both axes is a straight diagonal run and not a turn. Other modes
        /// never count turns.
        /// </summary>
        private bool IsTurn(int approachedFromTile, int toTile)
        {
            Tile.GetCoordinates(approachedFromTile, out var posX1, out var posY1);
            Tile.GetCoordinates(toTile, out var posX2, out var posY2);
            var x = Mathf.Abs(posX1 - posX2);
            var y = Mathf.Abs(posY1 - posY2);

            switch (_currentAdditionalCostOptions.network.connectivityMode)
            {
                case ConnectivityMode.Direct:
                    return x != 0 && y != 0;
                case ConnectivityMode.Diagonal:
                    return x != 0 && y != 0 && !(Mathf.Abs(x) == 2 && Mathf.Abs(y) == 2);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Serializable so that Unity can edit the additionalCost entries in the inspector.
        /// </summary>
        [Serializable]
        public class AdditionalCostOptions
        {
            [GameDataObjectProperty(typeof(ConnectivityNetwork))]
            public ConnectivityNetwork network;
            public int turnCostPenalty;
        }
    }
}
