/*
 * Forwards I18n's lateLanguageChanged event to a serialized UnityEvent, so scene objects can
 * respond after the languageChanged handlers have run.
 */
namespace BelnoTor
{
    using UnityEngine;

    public class LanguageChangedEventTrigger : MonoBehaviour
    {
        [System.Serializable]
        public class LanguageChangedEvent : UnityEngine.Events.UnityEvent<Language> { }

        public LanguageChangedEvent onLanguageChanged;

        private void Awake()
        {
            I18n.instance.lateLanguageChanged += OnLateLanguageChanged;
        }

        private void OnDestroy()
        {
            // Once I18n has been destroyed, the getter returns null, so this check skips
            // unsubscribing during teardown.
            if (I18n.instance)
            {
                I18n.instance.lateLanguageChanged -= OnLateLanguageChanged;
            }
        }

        private void OnLateLanguageChanged(Language language)
        {
            onLanguageChanged.Invoke(language);
        }
    }
}
