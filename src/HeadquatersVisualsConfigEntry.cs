/*
 * Serializable record that pairs a headquarters visuals type with a tier and a tech tree category.
 */
using UnityEngine;

namespace BelnoTor
{
    [System.Serializable]
    public class HeadquatersVisualsConfigEntry
    {
        public HeadquatersVisualsType type;
        public int tier;
        [GameDataObjectProperty(typeof(TechTreeCategory))]
        public TechTreeCategory techTreeCategory;
    }
}
