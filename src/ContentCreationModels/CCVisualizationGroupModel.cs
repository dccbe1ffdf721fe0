/*
 * Fills a VisualizationGroup. target may be any Unity object found among game data, themes are
 * resolved with ResolveAssets rather than as game data, and visualizations resolve to GameObjects
 * collected in a new list.
 */
using System.Linq;
using UnityEngine;

namespace BelnoTor.ContentCreationModels {
    public class CCVisualizationGroupModel : CCSingleSOModel<VisualizationGroup> {
        public bool fallback;
        public string target;
        public string category;
        public string[] themes;
        public string[] visualizations;

        public override void LoadData() {
            obj.fallback = fallback;
            obj.target = ContentCreationUtil.ResolveGameDataAsset<Object>(target);
            obj.category = ContentCreationUtil.ResolveGameDataAsset<VariationCategory>(category);
            obj.themes = ContentCreationUtil.ResolveAssets<Theme>(themes).ToList();
            obj.visualizations = ContentCreationUtil.ResolveGameDataAssets<GameObject>(visualizations).ToList();
        }
    }
}
