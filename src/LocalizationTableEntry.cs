namespace BelnoTor
{
    using UnityEngine;

    /// <summary>
    /// One localized object of a table and the key its texts are found under.
    /// </summary>
    [System.Serializable]
    public class LocalizationTableEntry
    {
        public Object target;
        public string key;

        public LocalizationTableEntry(Object target, string key)
        {
            this.target = target;
            this.key = key;
        }
    }
}
