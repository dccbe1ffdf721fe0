/*
 * Data asset for one headquarters style: the replacement visualization index and tier (tier 0 is
 * the default). It also holds the tech tree category and unlock count that gate the style, the
 * purchase cost, and product price modifiers for the listed building categories.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/Headquarters Visuals Config")]
    [SavegameGameDataObject(gameDataType = "headquatersVisuals")]
    public class HeadquartersVisualsConfig : ScriptableObject
    {
        [System.Serializable, LocalizedType]
        public class PriceModifier
        {
            [TextArea]
            public string groupName;
            [GameDataObjectProperty(typeof(BuildingCategory))]
            public List<BuildingCategory> categories;
            /// <summary>
            /// Percent; 10 becomes +0.1 on each affected product's price modifier.
            /// </summary>
            public float modifier;
        }
        
        public int visualizationIndex;
        public int tier;
        [GameDataObjectProperty(typeof(TechTreeCategory))]
        public TechTreeCategory techTreeCategory;

        public double cost;

        public int requiredUnlocks;
        public PriceModifier[] priceModifiers;
    }
}
