/*
 * An enum control for difficulty options that also shows, as a signed percentage, the score
 * modifier of the selected value, refreshed every frame from the array CreateOption hands it.
 */
using System;
using TMPro;

namespace BelnoTor
{
    public class DifficultyEnumOptionUI : EnumOptionUI
    {
        public TextMeshProUGUI scoreModifierText;
        private float[] _scoreModifiers;

        public void SetScoreModifiers(float[] scoreModifiers)
        {
            _scoreModifiers = scoreModifiers;
        }

        /// <summary>
        /// SetScoreModifiers must run first, because Update reads the array's length. Example
        /// formats: 0.25 shows "+25%", -0.1 shows "-10%", and 0 shows "+0%".
        /// </summary>
        private void Update()
        {
            scoreModifierText.enabled = _scoreModifiers.Length > 0;

            if (!scoreModifierText.enabled) return;

            float mod;
            try
            {
                mod = _scoreModifiers[selectionControl.value];
            }
            catch (IndexOutOfRangeException _)
            {
                // this can happen during scroll, just ignore and carry on
                mod = 0;
            }
            
            scoreModifierText.text = $"{mod * 100f:+0.#;-0.#;+0}%";
        }
    }
}
