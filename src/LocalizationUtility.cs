namespace BelnoTor
{
    using System.Collections.Generic;
    using System.Text;

    public static class LocalizationUtility
    {
        /// <summary>
        /// Lower case, with every run of characters other than letters, digits, dots and
        /// underscores made one underscore, e.g. "Tutorial.Build a Road!" gives "tutorial.build_a_road".
        /// </summary>
        public static string CleanUpKey(string key)
        {
            var result = new StringBuilder();
            foreach (char c in key.Trim().ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(c) || c == '.' || c == '_')
                {
                    result.Append(c);
                }
                else if (result.Length > 0 && result[result.Length - 1] != '_')
                {
                    result.Append('_');
                }
            }

            return result.ToString().TrimEnd('_');
        }

        /// <summary>
        /// The key, or the key with the first free suffix "_1", "_2", ... when the set holds it.
        /// </summary>
        public static string MakeKeyUnique(string key, HashSet<string> uniqueKeySet)
        {
            string result = key;
            for (int i = 1; uniqueKeySet.Contains(result); i++)
            {
                result = key + "_" + i;
            }

            return result;
        }
    }
}
