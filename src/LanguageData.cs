/*
 * An asset that holds key/value pairs for one Language, with a priority that decides how several
 * such assets for the same language are merged.
 */
namespace BelnoTor
{
    using UnityEngine;

	[CreateAssetMenu(menuName = "Rise of Industry/I18n/Language Data", fileName = "LanguageData")]
	public class LanguageData : ScriptableObject
	{
        [System.Serializable]
        public struct LanguageKey
        {
            public string key;

            [TextArea]
            public string value;

            public LanguageKey(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
        }

        /// <summary>
        /// I18n applies assets in ascending priority, so a higher value overrides the same keys
        /// from lower ones.
        /// </summary>
        public int priority;
        public Language language;
        [NonLocalizedField]
        public LanguageKey[] keys;

        [ContextMenu("Export")]
        void Export()
        {
        }
    }
}
