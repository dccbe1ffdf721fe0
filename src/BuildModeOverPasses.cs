/*
 * Drag-to-build overpasses. Pressing the left mouse button away from the UI fixes the start tile.
 * While the button is held, the end tile follows the mouse, snapped to the start's row or column;
 * the path goes into `_tiles` and is drawn on the preview layer. Releasing the button requests the
 * build; Finish then charges the player, places the path on the reality layer and dispatches a
 * path-placed event. _Update resets the start, end, path and preview whenever the button is not
 * held. PrepareAndStartMode sets the network and caches its modules, so it must be called before
 * any other member is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {
    public class BuildModeOverPasses : BuildMode {
        private static BuildModeOverPasses  _instance;
        private        TierModule           _tierPreview;
        private        TierModule           _tierReality;
        private        List<int>            _tiles = new List<int>();
        private        TunnelBridgeModule   _tunnelBridgeModuleReality;
        private        TunnelBridgeModule   _tunnelBridgeModulePreview;

        public         Color                errorColor = Color.red;
        private        bool                 _pointerDown;
        /// <summary>
        /// -1 marks an unset start or end tile.
        /// </summary>
        private        int                  _startTile, _endTile;

        public static BuildModeOverPasses instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<BuildModeOverPasses>();
                }

                return _instance;
            }
        }

        #region preparation

        public ConnectivityNetwork network { get; private set; }

        public string networkName { get; private set; }

        public int tier { get; private set; }

        public bool oneWay { get; private set; }

        public  void PrepareAndStartMode(ConnectivityNetwork network, string networkName, int tier,
        bool oneWay) {
            // Any running instance is stopped before its network and modules are swapped.
            StopModeIfRunning();
            this.network     = network;
            this.networkName = networkName;
            this.tier        = tier;
            this.oneWay      = oneWay;

            _tierPreview = this.network.previewLayer.GetModule<TierModule>();
            _tierReality = this.network.realityLayer.GetModule<TierModule>();
            _tunnelBridgeModuleReality = this.network.realityLayer.GetModule<TunnelBridgeModule>();
            _tunnelBridgeModulePreview = this.network.previewLayer.GetModule<TunnelBridgeModule>();

            StartMode();
        }

        #endregion

        #region BuildMode_overrides

        protected override string billDescription {
            get { return string.Empty; }
        }

        public override void OnDisable() {
            base.OnDisable();
            ClearPreviews();

            if (network != null && network.previewLayer != null) {
                network.previewLayer.viz.ResetColorOverride();
            }

            _startTile = _endTile = -1;
        }

        protected override void Finish() {
            // The clip is prepared before placement and played after it; the null-conditional call
            // tolerates a missing audio manager.
            ManagerBehaviour<AudioManager>.instance?.PrePlayConnectivityNetworkClip(network, _tiles, tier, false);

            var buildCost = GetBuildCost();

            // Money moves only for a positive cost, shown at the last path tile.
            if (buildCost > 0) {
                ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.money, State.instance.money,
                    buildCost, ManagerBehaviour<MoneyManager>.instance.buildingConstructionCategory,
                    World.Pos(_tiles[_tiles.Count - 1]), 0f);
            }

            // The preview is cleared before the real path is placed on the reality layer.
            ClearPreviews();
            OverpassManager.PlacePath(network.realityLayer, _tiles, tier, oneWay);

            ManagerBehaviour<AudioManager>.instance?.PlayConnectivityNetworkClip(network, _tiles, tier, false);

            var pathEvent = new GameActionPerformedEvent(new PathPlacedGameAction(_tiles), Player.localPlayer);
            ManagerBehaviour<EventDispatcher>.instance.DispatchEvent<GameActionPerformedEvent>(pathEvent);
        }

        protected override void UpdateTooltipMessage(double buildCost) {
            // The length is measured between start and end. Because the end is snapped onto the
            // start's row or column, it is the straight run: (3,5) to (3,12) gives 7.
            var start = Tile.GetCoordinates(_startTile);
            var end = Tile.GetCoordinates(_endTile);

            string message = string.Format(
                LocalizedTextTable.instance.placingPath,
                (start - end).length,
                Currency.ToString(buildCost),
                networkName);

            UpdateTooltip(message);
        }

        protected override double GetBuildCost() {
            return OverpassManager.GetBuildCost(_tiles, network, tier);
        }

        protected override void _Update() {
            base._Update();

            // Releasing the button resets the whole drag, so the next press starts a new path.
            if (!_pointerDown) {
                _startTile = -1;
                _endTile   = -1;
                _tiles.Clear();
                ClearPreviews();
                SimpleTooltip.CloseTooltip();
            }
        }

        protected override void UpdateInput() {
            ClearPreviews();
            // The pointer counts as down only while button 0 is held outside UI elements.
            _pointerDown = Input.GetMouseButton(0) && !Utils.IsPointerOverUI();
            if (_startTile == -1) {
                if (_pointerDown) {
                    _startTile = MousePos.tileIndex;
                }
            } else {
                if (Tile.IsValid(MousePos.tileIndex)) {
                    var start = Tile.GetCoordinatesVector(_startTile);
                    var end   = Tile.GetCoordinatesVector(MousePos.tileIndex);

                    var diff = start - Tile.GetCoordinatesVector(MousePos.tileIndex);

                    // The end is projected onto the axis with the larger difference. Example:
                    // start (10,10) and mouse (13,17) give diff (-3,-7); |−3| < |−7|, so end
                    // becomes (10,17).
                    if (Mathf.Abs(diff.x) < Mathf.Abs(diff.y)) {
                        end = new Vector2Int(start.x, end.y);
                    } else {
                        end = new Vector2Int(end.x, start.y);
                    }

                    _endTile = Tile.GetIndex(end);
                }
            }

            if (_startTile != -1 && _endTile != -1 && _pointerDown) {
                _tiles.Clear();
                // Fills `_tiles`, which cost, validation and Finish read.
                OverpassManager.TryGeneratePath(_tunnelBridgeModulePreview, _startTile, _endTile, _tiles);

                // A separate pooled list feeds the preview, which is placed only when generation
                // succeeds and gets its tier with no owning player.
                var path = ListPool<int>.Get();
                if (OverpassManager.TryGeneratePath(_tunnelBridgeModulePreview, _startTile, _endTile, path)) {
                    OverpassManager.PlacePath(network.previewLayer, path, tier, oneWay);

                    if (_tierPreview != null) {
                        _tierPreview.SetTierPath(path, (byte) tier, null);
                    }
                }

                ListPool<int>.Return(path);
            }
        }

        protected override bool IsBuildingRequested() {
            // True once the button is released while both ends are still set.
            return _startTile != -1 && _endTile != -1 && !_pointerDown;
        }

        private void ClearPreviews() {
            if (network != null && network.previewLayer != null) {
                network.previewLayer.RemoveAllTiles();
            }
        }

        protected override void UpdatePreview(bool valid) {
            if (valid) {
                network.previewLayer.viz.ResetColorOverride();
            } else {
                network.previewLayer.viz.SetColorOverride(errorColor);
            }
        }

        protected override bool Validate(out string str) {
            // The terrain and buildings between the ends are checked first, with their own
            // localized error; only then is `_tiles` validated for placement.
            if (!ManagerBehaviour<OverpassManager>.instance.TerrainAndBuildingsAllowsOverpass(_startTile, _endTile)) {
                str = LocalizedTextTable.instance.overpassBlockedError;
                return false;
            }

            return OverpassManager.ValidatePlacement(_tiles, network, out str);
        }
        #endregion
    }
}
