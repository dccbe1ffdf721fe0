using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {
    [CreateAssetMenu(menuName = "Rise of Industry/Networks/Visualization List")]
    public class ConnectivityNetworkVisualizationList : ScriptableObject {
        [SerializeField]
        private GameObject[] visualizations;

        /// <summary>
        /// Returns themed list of visualizations. If no themeing overrides are present
        /// the returned list will contain the original visualizations.
        /// </summary>
        /// <param name="preAlloc"></param>
        /// <returns></returns>
        public List<GameObject> GetVisualizations(List<GameObject> preAlloc = null) {
            // Supplies a pooled list when the caller passes none. Results are appended, so a
            // supplied list keeps its existing items.
            ListPool<GameObject>.GetIfNull(ref preAlloc);
            
            var provider = ThemeManager.instance.theme.GetVisualizationProvider(this);
            // A theme provider replaces the serialized array completely; the two are never merged.
            if (provider != null) {
                return provider.GetAllVisualizations(preAlloc);
            }

            for (var i = 0; i < visualizations.Length; i++) {
                preAlloc.Add(visualizations[i]);
            }

            return preAlloc;
        }
    }
}
