/*
 * Logs two keys before a language is chosen, which makes I18n load the first language on demand,
 * then loads the first listed language and logs a key again.
 */
namespace BelnoTor
{
    using UnityEngine;

    public class I18nTest : MonoBehaviour
    {
        void Start()
        {
            Debug.Log("Test 1: " + BelnoTor.I18n.Get("test.key"));
            Debug.Log("Test 2: " + BelnoTor.I18n.Get("test.key2"));

            var languages = BelnoTor.I18n.GetLanguages();
            BelnoTor.I18n.LoadLanguage(languages[0]);

            Debug.Log("Test 3: " + BelnoTor.I18n.Get("test.key"));
        }
    }
}
