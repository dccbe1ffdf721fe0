using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BelnoTor {
    /// <summary>
    /// Base for per-layer behaviours. Every hook defaults to a no-op or pass-through, so a subclass
    /// overrides only what it needs and the layer can call all modules unconditionally.
    /// </summary>
    public abstract class ConnectivityNetworkLayerModule : MonoBehaviour {
        /// <summary>
        /// Indexed by VisualizationOffsetType: slot 0 holds the main bit offset and slot 1 the
        /// additional one. Both stay 0 until SetVisualizationStateOffset is called.
        /// </summary>
        protected int[] visualizationStateOffsets = new int[2];

        /// <summary>
        /// Reads through layer, so it is only valid after Awake has found a
        /// ConnectivityNetworkLayer on the same GameObject.
        /// </summary>
        public ConnectivityNetwork network => layer.network;
        public ConnectivityNetworkLayer layer { get; private set; }
        /// <summary>
        /// Exposed so modules can be ordered. The default of 0 leaves modules with no override on
        /// equal footing.
        /// </summary>
        public virtual int callOrder => 0;

        /// <summary>
        /// Virtual and public so subclasses can extend it. An override must call base, or layer
        /// stays null and network throws.
        /// </summary>
        public virtual void Awake() {
            layer = GetComponent<ConnectivityNetworkLayer>();
        }

        protected virtual void OnDestroy() {
        }

        /// <summary>
        /// Receives whether the world came from a savegame, so a module can skip building fresh
        /// state that Deserialize will supply.
        /// </summary>
        public abstract void Initialize(bool isLoadedFromSavegame);

        public enum VisualizationOffsetType {
            MAIN,
            ADDITIONAL
        }

        #region Visualizations

        /// <summary>
        /// Additional bits required to store visualization state. Visualization bits of all registered modules are accumulated, then their offsets are calculates and eventually the ApplyVisualizationState method is called. Use the SetVisualizationStateOffset to register calculated bit offset for this module.
        /// </summary>
        public virtual int visualizationBits => 0;

        /// <summary>
        /// The same accumulation as visualizationBits, but for the additional state word passed by
        /// ref to ApplyVisualizationState.
        /// </summary>
        public virtual int additionalVisualizationBits => 0;

        public virtual void RegisterVisualizationStates(ConnectivityNetworkLayerVisualizations viz) { }

        public virtual void SetVisualizationStateOffset(int main, int additional) {
            visualizationStateOffsets[(int) VisualizationOffsetType.MAIN] = main;
            visualizationStateOffsets[(int) VisualizationOffsetType.ADDITIONAL] = additional;
        }

        public void GetVisualizationStateOffsets(out int main, out int additional) {
            main = visualizationStateOffsets[(int) VisualizationOffsetType.MAIN];
            additional = visualizationStateOffsets[(int) VisualizationOffsetType.ADDITIONAL];
        }

        /// <summary>
        /// Gets the state built so far and returns the new main state. The default returns the
        /// value unchanged, so a module with no visual bits leaves the state as it is.
        /// </summary>
        public virtual ulong ApplyVisualizationState(ulong value, int tile, ref ulong additional) {
            return value;
        }

        #endregion

        /// <summary>
        /// Validates if given path can be placed on the map. This might involve networkwide checks, like validation of circuits.
        /// </summary>
        /// <param name="path">Path being placed.</param>
        /// <param name="validationError"></param>
        /// <returns></returns>
        public virtual bool ValidatePathPlacement(List<int> path, out string validationError) {
            // A null error goes together with true. Overrides that return false should set a
            // message.
            validationError = null;
            return true;
        }

        /// <summary>
        /// Returns true if line between given tiles can be traversed.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public virtual bool Validate(int from, int to) {
            return true;
        }

        /// <summary>
        /// Checks if path segment that connects two tiles is valid. This method is used for pair tiles to ensure
        /// that building two tiles apart still counts as being connected. Specific example are two rail switches,
        /// wrong direction of which would decouple carriages, but they are not side by side so CanConnect between them would
        /// not be called by the network. You should still check basic connectivity here - ie. are both tiles from the same
        /// network and connected to each other.
        /// </summary>
        /// <param name="tile1"></param>
        /// <param name="tile2"></param>
        /// <returns></returns>
        public virtual bool ValidateNonAdjacentPathSegment(int tile1, int tile2) {
            return true;
        }

        /// <summary>
        /// Returns true if the path between given tiles can be traversed.
        /// </summary>
        /// <param name="tile1"></param>
        /// <param name="tile2"></param>
        /// <returns></returns>
        public virtual bool CanConnect(int tile1, int tile2) {
            return true;
        }

        /// <summary>
        /// Computes placement cost of given path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual double GetPathCost(List<int> path) {
            return 0;
        }

        /// <summary>
        /// Called before line is placed and connectivity is filled for each tile.
        /// Line and connectivity cannot be longer then current, but tiles can be removed from it.
        /// Line or connectivity can be null, which means that it would be null after base game logic.
        /// Use this to treat certain tiles in a special way, for example connect both ends of the elevated lines to themselves.
        /// You can also look at connectivity for unblocking lines - after OnPrePlace is called for each tile the base game sets
        /// runtime connectivity to computed values.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="connectivity"></param>
        /// <param name="owner">Owner of the path if permanently placed.</param>
        public virtual void OnPrePlacePath(ref List<int> path, ref byte[] connectivity, IActor owner = null) { }

        /// <summary>
        /// Called after path is placed, so connectivity is already built for it.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="connectivity"></param>
        /// <param name="owner">Owner of the path if permanently placed.</param>
        public virtual void OnPostPlacePath(ref List<int> path, ref byte[] connectivity, IActor owner = null) { }

        /// <summary>
        /// Called when a tile is being placed. This can be either a permanent or temporary placement. Use it to initialize per-tile data.
        /// </summary>
        /// <param name="tile">Placed tile.</param>
        /// <param name="connectivity">Computed connectivity for this tile. Runtime connectivity can still be a subset of this.</param>
        /// <param name="owner">Owner of the tile if permanently placed.</param>
        public virtual void OnPrePlace(int tile, byte connectivity, IActor owner = null) { }

        /// <summary>
        /// Called after the tile is placed, so its connectivity already reports correct and updated values.
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="connectivity"></param>
        /// <param name="owner">Owner of the tile if permanently placed.</param>
        public virtual void OnPostPlace(int tile, byte connectivity, IActor owner = null) { }

        /// <summary>
        /// Called before tile is removed. Use this to undo anything OnPrePlace or OnPostPlace might have done.
        /// </summary>
        /// <param name="tile">Removed tile.</param>
        public virtual void OnPreRemove(int tile) { }


        /// <summary>
        /// Called when a tile has been removed. Use this to undo anything OnPrePlace or OnPostPlace might have done.
        /// </summary>
        /// <param name="tile">Removed tile.</param>
        /// <param name="prevConnectivity">Tile connectivity before the removal.</param>
        public virtual void OnPostRemove(int tile, byte prevConnectivity) { }

        public virtual void OnPreUpdateTile(int tile) {
        }

        public virtual void OnPostUpdateTile(int tile) { }

        public virtual void OnPreDoUpdateTile(int tile) {
        }

        public virtual void OnPostDoUpdateTile(int tile) { }

        public virtual void OnPreTileCacheUpdate(int tile) {
        }

        public virtual void OnPostTileCacheUpdate(int tile) { }

        /// <summary>
        /// Receives the cost built so far and returns the replacement. Returning currentCost
        /// unchanged leaves the cost neutral, so overrides usually add to or scale it rather than
        /// start from zero.
        /// </summary>
        public virtual int OnVehiclePathfinderGetCost(int from, int to, int currentCost) {
            return currentCost;
        }

        public virtual int OnBuildPathfinderGetCost(int from, int to, int currentCost) {
            return currentCost;
        }


        /// <summary>
        /// Same pass-through contract as OnVehiclePathfinderGetCost, with the approach direction
        /// and open-list node available for turn-dependent costs.
        /// </summary>
        public virtual int OnVehiclePathfinderGetAdditionalCost(int from, int to, int approachedFrom, AStarOpenListNode node, int cost) {
            return cost;
        }

        public virtual int OnBuildPathfinderGetAdditionalCost(int from, int to, int approachedFrom, AStarOpenListNode node, int cost) {
            return cost;
        }


        /// <summary>
        /// Appends extra reachable tiles to lst. Never clear the list, since other modules may
        /// already have added entries.
        /// </summary>
        public virtual void OnVehiclePathfinderGetAdditionalConnections(int tile, List<int> lst) { }

        public virtual void OnBuildPathfinderGetAdditionalConnections(int tile, List<int> lst) { }

        public virtual void OnPathfinderInitialize() { }

        public virtual bool IsTraversable(int fromX, int fromY, int toX, int toY) {
            return true;
        }

        /// <summary>
        /// Must write exactly what Deserialize reads, in the same order, or later data in the
        /// stream is misread.
        /// </summary>
        public virtual void Serialize(BinaryWriter writer) {
        }

        public virtual void Deserialize(BinaryReader reader) {
        }

        public virtual void AfterSavegameLoad() {
        }

        /// <summary>
        /// Multiplies the movement cost across line.
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="layer"></param>
        /// <param name="currentCoeff"></param>
        public virtual void OnGetMovementCoefficient(int tile, byte layer, ref float currentCoeff) { }

        public virtual bool Get(int index) {
            return false;
        }

        public virtual int GetOwner(int tile) {
            // -1 means no owner is recorded for the tile.
            return -1;
        }

        public virtual void Clear() { }
    }
}
