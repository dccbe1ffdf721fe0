/*
 * Checks AI building placements and finds the connection paths they need. ValidatePlacement
 * applies the building's own restrictions, then rechecks any paths already stored on the
 * placement. FindPathsForPlacement fills placement.paths with one path from each connection tile
 * on the configured network to the target tile or the state road. Initialize must set the shared
 * pathfinder before either path method runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{

    [CreateAssetMenu(menuName = "Rise of Industry/AI/Placement Validator")]
    public class PlacementValidator : ScriptableObject
    {

        [GameDataObjectProperty(typeof(ConnectivityNetwork))]
        public ConnectivityNetwork network;

        private IAiSharedPathfinder _sharedPathfinder;

        /// <summary>
        /// Reused buffer for connection tiles, kept per instance; PlacementFinder makes its own
        /// copy of the validator.
        /// </summary>
        private List<int> _connections = new List<int>();

        public void Initialize(IAiSharedPathfinder sharedPathfinder)
        {
            _sharedPathfinder = sharedPathfinder;
        }

        public bool ValidatePlacement(Placement placement, Building prefab, PlacementContext context, List<int> affectedTiles)
        {
            if (!ValidateRestrictions(placement, prefab, context, affectedTiles))
            {
                return false;
            }

            if (!ValidatePaths(placement))
            {
                return false;
            }

            return true;
        }

        public bool FindPathsForPlacement(Placement placement, Building prefab, PlacementContext context, List<int> affectedTiles)
        {
            // A tile target below zero means no connection is wanted, so the placement passes
            // without paths.
            if (context.connectionsTargetType == PlacementConnectionTargetType.TILE && context.connectionsTarget < 0)
            {
                return true;
            }

            _connections.Clear();
            prefab.topology.GetConnectionTiles(_connections, placement.tile, placement.rotation, network.networkName, false);
            for (int i = 0; i < _connections.Count; i++)
            {
                int connectionTile = _connections[i];
                Path path;

                switch (context.connectionsTargetType)
                {
                    case PlacementConnectionTargetType.TILE:
                        // affectedTiles and the paths found so far are handed to the pathfinder
                        // with each search.
                        path = _sharedPathfinder.FindPath(connectionTile, context.connectionsTarget, context.owner, affectedTiles, placement.paths);
                        break;
                    case PlacementConnectionTargetType.STATE_ROAD:
                        path = _sharedPathfinder.FindPathToStateRoad(connectionTile, context.owner, affectedTiles, placement.paths);
                        break;
                    default:
                        // Only the two target types are handled; any other throws.
                        throw new System.ArgumentOutOfRangeException(nameof(context));
                }

                if (path.wasFound)
                {
                    placement.paths.Add(path);
                }
                else
                {
                    // Stops at the first unreachable connection; paths found before it stay in
                    // placement.paths.
                    return false;
                }
            }

            return true;
        }

        private bool ValidateRestrictions(Placement placement, Building prefab, PlacementContext context, List<int> affectedTiles)
        {
            return prefab.validator.ValidatePlacement(prefab, context.owner, context, placement.tile, placement.rotation, affectedTiles);
        }

        /// <summary>
        /// Rechecks stored paths, so a placement taken from the queue later fails if its path tiles
        /// are no longer placeable.
        /// </summary>
        private bool ValidatePaths(Placement placement)
        {
            for (int i = 0; i < placement.paths.Count; i++)
            {
                var path = placement.paths[i];
                if (!_sharedPathfinder.ValidatePathPlacement(path.tiles))
                {
                    return false;
                }
            }

            return true;
        }

    }

}
