namespace BelnoTor
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Translates the texts of the objects it accepts. A key names an object's texts; an empty key
    /// lets the localizer make one from the object.
    /// </summary>
    public interface ILocalizer
    {
        bool CanLocalize(Object target);

        /// <summary>
        /// Replaces each text of target with its translation in the current language.
        /// </summary>
        void Localize(Object target, string key);

        /// <summary>
        /// Adds the table entries for target, with generated keys.
        /// </summary>
        void InitializeTable(Object target, List<LocalizationTableEntry> result);

        /// <summary>
        /// Adds each text of target under the key it is translated by.
        /// </summary>
        void GetTexts(Object target, string key, Dictionary<string, string> result);
    }
}
