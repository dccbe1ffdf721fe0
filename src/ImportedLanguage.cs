/*
 * Builds an in-memory ScriptableObject of key/value pairs from a tab-separated text file and names
 * it after the file without its extension.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public class ImportedLanguage : ScriptableObject
    {
        [NonLocalizedField]
        public LanguageData.LanguageKey[] keys;

        public static ImportedLanguage FromFile(string path)
        {
            var keyList = new List<LanguageData.LanguageKey>();
            foreach (var line in File.ReadAllLines(path))
            {
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                // The first field is the key and the last is the value, so middle columns are
                // ignored: "menu.play\tPlay\tJouer" gives key menu.play with value Jouer. A line
                // with no tab yields one field and is skipped.
                var fields = line.Split(new[] { '\t' });

                if (fields.Length < 2)
                {
                    continue;
                }

                var key = fields[0];
                var value = fields[fields.Length - 1];
                // Literal backslash-n sequences in the file become real newlines.
                value = value.Replace("\\n", "\n");

                keyList.Add(new LanguageData.LanguageKey(key, value));
            }

            var i18n = CreateInstance<ImportedLanguage>();
            i18n.name = System.IO.Path.GetFileNameWithoutExtension(path);
            i18n.keys = keyList.ToArray();
            return i18n;
        }
    }
}
