/*
 * Concrete option asset types for world settings: bool, float, int and GameObject indexable
 * options and the expandable heightmap option. Also holds the heightmap option data, the world
 * description model, and WorldOptionsUI, which chooses the description model for each option.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/bool")]
    public class WorldOptionBool : NewGameOptionIndexable<bool>
    {
    }

    public class WorldOptionDescription : OptionDescription
    {
    }

    public class WorldOptionDescriptionModel : OptionDescriptionModel
    {
        /// <summary>
        /// Keeps the option this description was built for.
        /// </summary>
        public readonly NewGameOption option;

        public WorldOptionDescriptionModel(string headline, string description, NewGameOption option) : base(headline, description)
        {
            this.option       = option;
        }
    }
    
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/float")]
    public class WorldOptionFloat : NewGameOptionIndexable<float>
    { }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/GameObject")]
    public class WorldOptionGameObject : NewGameOptionIndexable<GameObject>
    { }

    /// <summary>
    /// A null or empty heightmap means none. waterLevel is the int copied from the selection view
    /// model every frame.
    /// </summary>
    [Serializable]
    public class HeightmapOptionData
    {
        public string heightmap;
        public int waterLevel;
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/World/Heightmap")]
    public class WorldOptionHeightmap : NewGameOptionExpandable<HeightmapOptionData, HeightmapSelectionViewModel>
    {
        /// <summary>
        /// Returns a new instance on each call, so separate selections never share one object.
        /// </summary>
        public override HeightmapOptionData GetDefaultValue()
        {
            return new HeightmapOptionData();
        }
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/int")]
    public class WorldOptionInt : NewGameOptionIndexable<int>
    { }

    public class WorldOptionsHeightmapPreviewUI : MonoBehaviour
    {
    }

    public class WorldOptionsUI : ConfigurableOptionsUI
    {
        /// <summary>
        /// A DifficultyOption gets a difficulty model whose flag says whether it has any score
        /// modifiers, so two modifiers give true and none gives false. Any other option gets a
        /// world model that carries the option itself.
        /// </summary>
        protected override OptionDescriptionModel GetDescription(NewGameOption option)
        {
            if (option is DifficultyOption)
            {
                var hasModifiers = (option as DifficultyOption).scoreModifiers.Length > 0;
                return new DifficultyOptionDescriptionModel(option.displayName, option.description, hasModifiers);
            }
            else
            {
                return new WorldOptionDescriptionModel(option.displayName, option.description, option);
            }
        }
    }
}
