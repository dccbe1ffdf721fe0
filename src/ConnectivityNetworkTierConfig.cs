/*
 * Per-tier settings for one network, with a lookup that swaps visualization prefabs for
 * tier-specific ones. The lookup map is rebuilt from visualizationReplacements whenever game data
 * loads, so every lookup fails until then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {
    [CreateAssetMenu(menuName = "Rise of Industry/Networks/Tier Config")]
    public class ConnectivityNetworkTierConfig : ScriptableObject, IGameDataLoadedListener {
        [GameDataObjectProperty(typeof(ConnectivityNetwork))]
        public ConnectivityNetwork network;
        public int tier;
        public float costModifier = 1;
        public float speedModifier = 1;
        public List<Replacement> visualizationReplacements;

        private Dictionary<GameObject, GameObject> _replacementMap = new Dictionary<GameObject, GameObject>();

        [System.Serializable]
        public class Replacement {
            public GameObject original;
            public GameObject replacement;
        }

        public bool TryGetReplacement(GameObject original, out GameObject replacement) {
            return _replacementMap.TryGetValue(original, out replacement);
        }

        public void OnGameDataLoaded() {
            _replacementMap.Clear();
            foreach (var replacement in visualizationReplacements) {
                // Dictionary.Add throws when two entries share an original or an original is null.
                _replacementMap.Add(replacement.original, replacement.replacement);
            }
        }
    }
}
