/*
 * Holds one exported key/value pair together with a key group and a length. ToLanguageKey turns it
 * back into a LanguageData.LanguageKey that carries only the key and the value.
 */
namespace BelnoTor
{
    public class ExportedLanguageKey
    {
        public string key;
        public string value;
        public string keyGroup;
        public int length;

        public ExportedLanguageKey()
        {
        }

        public ExportedLanguageKey(string key, string value, string keyGroup, int length)
        {
            this.key = key;
            this.value = value;
            this.keyGroup = keyGroup;
            this.length = length;
        }

        public LanguageData.LanguageKey ToLanguageKey()
        {
            return new LanguageData.LanguageKey(key, value);
        }
    }
}
