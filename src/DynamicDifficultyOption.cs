/*
 * A difficulty option whose values are game assets of type T, loaded by Initialize, with display
 * names from GetAssetName. InitializeOption calls Initialize before the names are handed to the
 * control.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
    public abstract class DynamicDifficultyOption<T> : DifficultyOption<T>, IDynamicNewGameOption
        where T : Object
    {
        private List<T> _assets = new List<T>();

        public abstract string GetAssetName(T asset);

        public void Initialize()
        {
            _assets.Clear();
            GameData.instance.GetAssets<T>(_assets);
            // For Preset, this sort uses Preset.CompareTo, as ImportPresetValues does, so an index
            // names the same preset in both lists.
            _assets.Sort();

            valueNames = _assets.Select(GetAssetName).ToArray();
        }

        public void Dispose()
        {
            _assets.Clear();
        }

        /// <summary>
        /// Returns the asset itself rather than an element of values, so Initialize must have run
        /// first.
        /// </summary>
        public override object GetObjectValue(int index)
        {
            return _assets[index];
        }
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Difficulty/Dynamic (preset)")]
    public class DynamicDifficultyOptionPreset : DynamicDifficultyOption<Preset>
    {
        public override string GetAssetName(Preset asset)
        {
            return asset.displayName;
        }
    }
}
