/*
 * An asset that identifies a language by keycode and display name; I18n compares these assets by
 * reference to select LanguageData.
 */
namespace BelnoTor
{
    using UnityEngine;

	[CreateAssetMenu(menuName = "Rise of Industry/I18n/Language", fileName = "Language")]
	public class Language : ScriptableObject
	{
        [NonLocalizedField]
        public string keycode;

        [NonLocalizedField]
        public string displayName;
    }
}
