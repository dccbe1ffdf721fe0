/*
 * Holds the game's connectivity networks by name and forwards world events to them.
 * OnWorldPrepared clears both collections. For a new game it then creates one network per
 * ConnectivityNetwork asset and raises networksInitialized, while a loaded game returns before
 * either step.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor {
    [SavegameManagerObject(queue = 90)]
    public class ConnectivityNetworkManager : ManagerBehaviour<ConnectivityNetworkManager>, IWorldPreparedListener {
        [SavegameEntityList]
        public List<ConnectivityNetwork> networkEntities;
        public Dictionary<string, ConnectivityNetwork> networks;

        public event Action networksInitialized; 
        
        public ConnectivityNetwork GetNetwork(string name) {
            ConnectivityNetwork ret = null;
            networks.TryGetValue(name, out ret);
            return ret;
        }

        /// <summary>
        /// The first network registered under a name wins; later ones with that name are neither
        /// listed nor mapped.
        /// </summary>
        public void Register(ConnectivityNetwork network) {
            if (!networks.ContainsKey(network.networkName)) {
                networkEntities.Add(network);
                networks.Add(network.networkName, network);
            }
        }

        /// <summary>
        /// Only networks with canBeBuiltOnTop receive the tile.
        /// </summary>
        public void OnBuiltOnTop(int tile) {
            foreach (var network in networkEntities) {
                if (network.canBeBuiltOnTop) {
                    network.OnBuiltOnTop(tile);
                }
            }
        }

        public void OnWorldPrepared(bool isLoadedFromSavegame) {
            networkEntities = new List<ConnectivityNetwork>();
            networks = new Dictionary<string, ConnectivityNetwork>();
            
            if (isLoadedFromSavegame) {
                return;
            }

            foreach (var asset in GameData.instance.GetAssetsRO(typeof(ConnectivityNetwork))) {
                ConnectivityNetwork.Create((ConnectivityNetwork) asset);
            }
            
            networksInitialized?.Invoke();
        }
    }
}
