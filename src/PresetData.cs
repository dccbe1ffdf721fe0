/*
 * Preset assets give a preset its name and display order; each PresetValue asset sets one option's
 * index for one preset, and ImportPresetValues groups them by preset.
 */
using UnityEngine;

namespace BelnoTor
{
    /// <summary>
    /// Default values which will be set when definition is selected
    /// </summary>
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Preset")]
    public class Preset : ScriptableObject, System.IComparable<Preset>
    {
        public string displayName;
        public int uiOrder = 0;

        /// <summary>
        /// The reversed comparison sorts higher uiOrder first, so uiOrder 3 comes before 1.
        /// </summary>
        public int CompareTo(Preset other) => other.uiOrder.CompareTo(uiOrder);
    }
    
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Preset Value")]
    public class PresetValue : ScriptableObject
    {
        [GameDataObjectProperty(typeof(Preset))]
        public Preset preset;
        [GameDataObjectProperty(typeof(NewGameOptionIndexable))]
        public NewGameOptionIndexable option;
        public int valueIndex;
    }
}
