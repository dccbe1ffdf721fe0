/*
 * Links every region centre by road, joins the road network to the map borders, and creates the
 * state building once some border link exists. Region pairs come from a minimum spanning tree over
 * squared distances. Each pair is pathed with a private pathfinder copy, and the path is placed on
 * the road layer and registered with the state pathfinder. Then, for each border side not taken by
 * a coastline, regions are tried from nearest to farthest until one path reaches that border. The
 * pathfinder copy is created in OnExecuting and destroyed in OnExecuted, so Execute depends on
 * that order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Connections")]
    public class ConnectionsWGOperation : WGOperation
    {
        [GameDataObjectProperty(typeof(Building))]
        public Building statePrefab;
        public AiSharedPathfinder sharedPathfinder;

        AiSharedPathfinder _sharedPathfinderInstance;

        public override void OnExecuting(WGBlackboard blackboard)
        {
            base.OnExecuting(blackboard);

            // The work uses a copy so the panic limit and initialization do not change the shared
            // asset.
            _sharedPathfinderInstance = Instantiate(sharedPathfinder);
            // This sets the panic limit to int.MaxValue; its effect inside the pathfinder is not
            // shown here.
            _sharedPathfinderInstance.panic = int.MaxValue;
            _sharedPathfinderInstance.Initialize();
        }

        public override void OnExecuted(WGBlackboard blackboard)
        {
            DestroyImmediate(_sharedPathfinderInstance);
            base.OnExecuted(blackboard);
        }

        public override WGResult Execute(WGBlackboard blackboard)
        {
            var regions = RegionManager.instance.regions;
            var validRegionTiles = regions.Select(x => x.center).ToArray();
            var mst = MinSpanningTree(validRegionTiles);
            var layer = ConnectivityNetworks.Road.realityLayer;

            foreach (var pair in mst)
            {
                var tile1 = validRegionTiles[pair.x];
                var tile2 = validRegionTiles[pair.y];

                var result = _sharedPathfinderInstance.FindPath(tile1, tile2, State.instance);

                // A failed pair is logged and skipped, so the road network can end up split into
                // several parts.
                if (!result.wasFound)
                {
                    Debug.LogError($"Could not find path between regions {tile1} and {tile2}.");
                    continue;
                }

                if (!ConnectivityUtils.PlacePathAndValidate(layer, result.tiles, State.instance))
                {
                    Debug.LogError($"Could not place path between regions {tile1} and {tile2}.");
                    continue;
                }

                State.instance.pathfinder.AddConnection(result.tiles);
            }

            // These are the first four entries of Tile.directions; any side listed in the
            // coastline blackboard entry gets no border road.
            var borders = Tile.directions.Take(4);
            List<Direction> coastlinesBorders;

            if (blackboard.TryGetValue(CoastlinesWGOperation.COASTLINES_BLACKBOARD_ID, out coastlinesBorders))
            {
                borders = borders.Except(coastlinesBorders);
            }

            foreach (var border in borders)
            {
                foreach (var region in regions.OrderBy(region => Tile.DistanceToBorder(region.center, border)))
                {
                    var tile = region.center;
                    var result = _sharedPathfinderInstance.FindPathToBorder(tile, border, State.instance);

                    if (!result.wasFound)
                    {
                        Debug.LogError($"Cannot find path between region {tile} and border {border}.");
                        continue;
                    }

                    if (!ConnectivityUtils.PlacePathAndValidate(layer, result.tiles, State.instance))
                    {
                        Debug.LogError($"Could not place path between region {tile} and border {border}.");
                        continue;
                    }

                    // Only the first region whose path is found, placed and non-empty connects to
                    // a given border. Its last path tile becomes the state connection point.
                    if (result.tiles.Count > 0)
                    {
                        State.instance.AddStateConnection(result.tiles.Last());
                        State.instance.pathfinder.AddConnection(result.tiles);

                        break;
                    }
                }
            }

            // Generate state building at the end of pathfinding.
            if (State.instance.stateConnections.count > 0)
            {
                State.CreateBuilding(statePrefab);
            }
            else
            {
                Debug.LogError("Could not connect state, state building will not be created.");
            }

            return WGResult.Success();
        }

        /// <summary>
        /// This is Kruskal's algorithm. An edge number i encodes the vertex pair (i / n, i % n).
        /// For example, with n = 3, edge 5 is the pair (1, 2). All n² ordered pairs, including self
        /// pairs, are sorted by squared distance. Self pairs and pairs already joined are skipped,
        /// so at most n − 1 pairs are yielded.
        /// </summary>
        IEnumerable<Int2> MinSpanningTree(int[] tiles)
        {
            var tileCount = tiles.Length;
            var totalCount = (int) Mathf.Pow(tileCount, 2);
            var edges = new List<int>(totalCount);

            for (var i = 0; i < totalCount; i++)
            {
                edges.Add(i);
            }

            edges = edges.OrderBy(i => Tile.DistanceSq(tiles[i / tileCount], tiles[i % tileCount])).ToList();

            var vertexSets = new int[tileCount];

            for (var i = 0; i < tileCount; i++)
            {
                vertexSets[i] = i;
            }

            foreach (var edge in edges)
            {
                var v1 = edge / tileCount;
                var v2 = edge % tileCount;

                if (v1 == v2)
                {
                    continue;
                }

                var set1 = GetSet(ref vertexSets, v1);
                var set2 = GetSet(ref vertexSets, v2);

                if (set1 == set2)
                {
                    continue;
                }

                // Results are yielded lazily. Control returns here, and the two sets are merged,
                // only when the caller asks for the next pair.
                yield return new Int2(v1, v2);

                vertexSets[set2] = set1;
            }
        }

        /// <summary>
        /// This is a union-find lookup. It follows parent links to the root, then points every
        /// visited vertex straight at that root so later lookups are shorter.
        /// </summary>
        int GetSet(ref int[] sets, int vertex)
        {
            var updateList = new List<int>();

            while (vertex != sets[vertex])
            {
                updateList.Add(vertex);
                vertex = sets[vertex];
            }

            foreach (var update in updateList)
            {
                sets[update] = vertex;
            }

            return vertex;
        }
    }
}
