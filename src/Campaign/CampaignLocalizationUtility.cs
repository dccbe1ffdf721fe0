using BelnoTor;

namespace Campaign
{
    /// <summary>
    /// Builds localization keys for campaign texts.
    /// </summary>
    public static class CampaignLocalizationUtility
    {
        /// <summary>
        /// The key is the cleaned-up text cut to MAX_KEY_LENGTH characters, e.g. "Build a Farm!"
        /// gives "build_a_farm".
        /// </summary>
        public const int MAX_KEY_LENGTH = 48;

        public static string GetLocalizationKey(string description)
        {
            string key = LocalizationUtility.CleanUpKey(description ?? string.Empty);
            return key.Length > MAX_KEY_LENGTH ? key.Substring(0, MAX_KEY_LENGTH).TrimEnd('_') : key;
        }
    }
}
