/*
 * Difficulty options are indexable options whose values come from a typed array; each index also
 * carries a score modifier, which ComputeScoreModifier adds up and DifficultyEnumOptionUI
 * displays.
 */
using UnityEngine;

namespace BelnoTor
{
    public abstract class DifficultyOption : NewGameOptionIndexable
    {
        public float[] scoreModifiers;
        public float[] difficultyModifiers;
    }

    /// <summary>
    /// GetObjectValue returns the same element as GetValue, boxed; an index outside values throws.
    /// </summary>
    public class DifficultyOption<T> : DifficultyOption, INewGameOptionIndexable<T>
    {
        public T[] values;

        public override object GetObjectValue(int index)
        {
            return GetValue(index);
        }

        public virtual T GetValue(int index)
        {
            return values[index];
        }
    }

    /// <summary>
    /// Each closed subclass gives one value type its own asset-menu entry.
    /// </summary>
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Difficulty/bool")]
    public class DifficultyOptionBool : DifficultyOption<bool>
    {
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Difficulty/float")]
    public class DifficultyOptionFloat : DifficultyOption<float>
    {
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Difficulty/int")]
    public class DifficultyOptionInt : DifficultyOption<int>
    {
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Difficulty/PollutionIntensity")]
    public class DifficultyOptionPollutionIntensity : DifficultyOption<PollutionIntensity>
    {
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Difficulty/WorldEventDifficultyValue")]
    public class DifficultyOptionWorldEventDifficultyValue : DifficultyOption<WorldEventDifficultyValue>
    {
    }
}
