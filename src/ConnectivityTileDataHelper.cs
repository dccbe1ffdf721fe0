/*
 * Gathers per-tile connectivity data from the connectivity networks for a given tile. The helper
 * keeps a snapshot of the manager's networks, taken in the constructor and again on each
 * RefreshNetworks call, so networks added later are missed until it is refreshed. For each network
 * present at the tile it builds a ConnectivityTileData holding connectivity, tier, one-way state,
 * and whether the tile is a connection tile of a local player's building. The struct can then
 * price itself with CalculateCost.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BelnoTor
{
    public class ConnectivityTileDataHelper
    {
        private List<ConnectivityNetwork> _connectivityNetworks = new List<ConnectivityNetwork>();

        public ConnectivityTileDataHelper()
        {
            RefreshNetworks();
        }

        public void RefreshNetworks()
        {
            _connectivityNetworks.Clear();

            // With no network manager the snapshot stays empty, so every later query returns an
            // empty list.
            if(!ManagerBehaviour<ConnectivityNetworkManager>.instance) return;

            foreach(string key in ManagerBehaviour<ConnectivityNetworkManager>.instance.networks.Keys)
            {
                _connectivityNetworks.Add(item: ManagerBehaviour<ConnectivityNetworkManager>.instance.networks[key: key]);
            }
        }

        /// <summary>
        /// Collects the connectivity data of a tile from every network,
        /// ignoring modules when checking whether the network is present there.
        /// </summary>
        public List<ConnectivityTileData> GetDataForTileIgnoringModules(int tile, bool onlySuitableForBlueprints = true)
        {
            // The result list comes from ListPool and is not returned here, so the caller holds
            // it.
            List<ConnectivityTileData> ret = ListPool<ConnectivityTileData>.Get();

            foreach(ConnectivityNetwork network in _connectivityNetworks)
            {   
                // With onlySuitableForBlueprints set, which is the default, networks not marked
                // suitable for blueprints are skipped.
                if(!onlySuitableForBlueprints || network.suitableForBlueprint) {
                    ConnectivityNetworkLayer layer = network.realityLayer;

                    if(layer.At(index: tile, ignoreModules: true)) {
                        byte connectivity = layer.GetConnectivity(index: tile);

                        ConnectivityTileData tileData = new ConnectivityTileData(networkName: network.networkName, connectivity: connectivity, tile: tile);

                        TierModule tierModule = layer.GetModule<TierModule>();

                        if(tierModule != null) {
                            tileData.tier = tierModule.GetTier(tile: tile);
                        }

                        tileData.isBuildingTile = IsPlayerBuildingConnectionTile(tile: tile);


                        // The one-way check and the direction lookup are both made with direction
                        // 0.
                        byte direction = 0;

                        OneWayTraversabilityModule oneWayModule = layer.GetModule<OneWayTraversabilityModule>();

                        if(oneWayModule != null && oneWayModule.IsOneWayTile(tile: tile, direction: direction)) {
                            tileData.oneWayDirection = oneWayModule.GetOneWayDirection(tile: tile, direction: direction);
                            tileData.tierType = ConnectivityNetworkTierType.OneWay;
                        } 

                        ret.Add(item: tileData);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Walks every building of the local player, collects the tiles of all its connections at
        /// the building's position and rotation, and returns true on the first match. Buildings
        /// without a connection manager are skipped. The pooled list is cleared per building and
        /// returned on both exit paths.
        /// </summary>
        private bool IsPlayerBuildingConnectionTile(int tile)
        {
            List<int> connectionTiles = ListPool<int>.Get();

            foreach(Building building in Player.localPlayer.buildings) {
                connectionTiles.Clear();
                
                Int2 buildingTileCoordinates = Tile.GetCoordinates(index: building.tile);

                if(building.connectionManager == null) {
                    continue;
                }

                foreach(Connection connection in building.connectionManager.connections) {   
                    connection.GetConnectionTiles(originX: buildingTileCoordinates.x, originY: buildingTileCoordinates.y, extraRotation: building.rotation, result: connectionTiles);
                }
                
                foreach(int connectionTile in connectionTiles) {
                    if(connectionTile == tile) {
                        ListPool<int>.Return(list: connectionTiles);
                        return true;
                    }
                }
            }

            ListPool<int>.Return(list: connectionTiles);
            return false;
        }
    }

    [System.Serializable]
    public struct ConnectivityTileData {
        public string networkName;
        public byte tier;
        public byte connectivity;

        public SerializableVector3 position;

        public byte oneWayDirection;

        public ConnectivityNetworkTierType tierType;

        public bool isOneWayTile => tierType == ConnectivityNetworkTierType.OneWay;

        public bool isBuildingTile;

        /// <summary>
        /// Starts with tier 0, two-way, no one-way direction and not a building tile; the helper
        /// fills these in afterwards.
        /// </summary>
        public ConnectivityTileData(string networkName, byte connectivity, int tile)
        {
            this.networkName = networkName;
            this.connectivity = connectivity;
            position = (SerializableVector3)Tile.GetPosition(tile: tile);
            tier = 0;
            oneWayDirection = 0;
            tierType = ConnectivityNetworkTierType.TwoWay;
            isBuildingTile = false;
        }

        /// <summary>
        /// Prices one tile as the network's placing cost, times the tier's costModifier when the
        /// tier is within the tier list, times the local player's network cost multiplier when
        /// includeTechDiscount is set. For example, base 10, modifier 1.5 and multiplier 0.8 give
        /// 12. An unknown network name gives 0.
        /// </summary>
        public double CalculateCost(bool includeTechDiscount = false)
        {
            ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(name: networkName);

            double ret = 0;

            if(!network) {
                return ret;
            }

            ret = network.realityLayer.GetPlacingNewTileCost();

            TierModule tierModule = network.realityLayer.GetModule<TierModule>();

            if(tierModule) {
                if(tierModule.tiers.count > tier) {
                    
                    ConnectivityNetworkTierConfig tierConfig = tierModule.tiers[index: tier];

                    ret *= tierConfig.costModifier;
                }
            }

            if(includeTechDiscount) {
                ret *= Player.localPlayer.techTreeLogistics.GetNetworkCostMultiplier(network, tier: tier);
            }

            return ret;
        }
    }
}
