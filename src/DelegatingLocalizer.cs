/*
 * Localizer for GameObjects. It gathers every MonoBehaviour on the object and its children,
 * inactive ones included, that the wrapped UnityObjectLocalizer accepts, and forwards Localize and
 * GetTexts to it with a key for each component. Both methods enumerate the same components and
 * build the same keys, so the texts collected for a table line up with the keys used when
 * localizing.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Localizes a GameObject (a prefab) by handing each of its and its children's components
    /// that a UnityObjectLocalizer accepts to one, keyed by the object's key, the child's name and
    /// the component type.
    /// </summary>
    public class DelegatingLocalizer : ILocalizer
    {
        private readonly UnityObjectLocalizer _localizer = new UnityObjectLocalizer();

        public bool CanLocalize(Object target)
        {
            return target is GameObject;
        }

        public void Localize(Object target, string key)
        {
            foreach (var component in GetComponents(target))
            {
                _localizer.Localize(component, GetComponentKey(target, key, component));
            }
        }

        public void InitializeTable(Object target, List<LocalizationTableEntry> result)
        {
            result.Add(new LocalizationTableEntry(target, LocalizationUtility.CleanUpKey(target.name)));
        }

        public void GetTexts(Object target, string key, Dictionary<string, string> result)
        {
            foreach (var component in GetComponents(target))
            {
                _localizer.GetTexts(component, GetComponentKey(target, key, component), result);
            }
        }

        private IEnumerable<MonoBehaviour> GetComponents(Object target)
        {
            // Passing true includes inactive children; the truth test skips destroyed or missing
            // components.
            foreach (var component in ((GameObject) target).GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (component && _localizer.CanLocalize(component))
                {
                    yield return component;
                }
            }
        }

        private static string GetComponentKey(Object target, string key, Component component)
        {
            // Example: with an empty key, root Shop and a Label component on child Door, the key
            // is CleanUpKey of "Shop.Door.Label". A component on the root itself gives
            // "Shop.Label". Two children with the same name and component type share one key.
            var prefix = string.IsNullOrEmpty(key) ? target.name : key;
            var child = component.gameObject == target ? string.Empty : "." + component.gameObject.name;
            return LocalizationUtility.CleanUpKey(prefix + child + "." + component.GetType().Name);
        }
    }
}
