/*
 * Loads a SettlementType and renames fields along the way: displayName feeds settlementTypeName,
 * and tradingCenterPrefab resolves to a Building stored as townCenterPrefab.
 */
using System.Linq;
using UnityEngine;

namespace BelnoTor.ContentCreationModels {
    [ContentCreationModel(entityType = typeof(SettlementType))]
    public class CCSettlementTypeModel : CCSingleSOModel<SettlementType> {
        public string tradingCenterPrefab;
        [CCMValidationFieldAlias(nameof(SettlementType.settlementTypeName))]
        public string displayName;
        public int priority;
        public SettlementDecorationConfig[] decorations;
        public float plantTreeChance;

        public override void LoadData() {
            obj.plantTreeChance = plantTreeChance;
            obj.priority = priority;
            obj.settlementTypeName = displayName;
            obj.townCenterPrefab = ContentCreationUtil.ResolveGameDataAsset<Building>(tradingCenterPrefab);
            // When decorations are omitted, the type keeps the decorations it had on creation;
            // otherwise each config is converted through its Get.
            if (decorations != null) obj.decorations = decorations.Select(v => v.Get()).ToArray();
        }

        public class SettlementDecorationConfig {
            public string[] prefabs;
            public float density;

            /// <summary>
            /// Resolves the prefab names as Building assets and keeps the density unchanged.
            /// </summary>
            public BelnoTor.SettlementDecorationConfig Get() => new BelnoTor.SettlementDecorationConfig {
                density = density,
                prefabs = ContentCreationUtil.ResolveGameDataAssets<Building>(prefabs).ToArray()
            };
        }
    }
}
