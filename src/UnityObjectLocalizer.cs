namespace BelnoTor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>
    /// Localizes the serialized string fields of assets (ScriptableObjects) and of [LocalizedType]
    /// objects, also inside nested serializable data and lists; [NonLocalizedField] fields are
    /// left alone. A text's key is the object's key and the field path, e.g. "town.names.0".
    /// </summary>
    public class UnityObjectLocalizer : ILocalizer
    {
        /// <summary>
        /// Nesting depth up to which serialized data is followed, as the engine's serializer does.
        /// </summary>
        private const int MaxDepth = 10;

        public bool CanLocalize(Object target)
        {
            return target is ScriptableObject || target.GetType().IsDefined(typeof(LocalizedTypeAttribute), true);
        }

        public void Localize(Object target, string key)
        {
            Visit(target, GetKey(target, key), (textKey, text) => I18n.Get(textKey, text), 0);
        }

        public void InitializeTable(Object target, List<LocalizationTableEntry> result)
        {
            result.Add(new LocalizationTableEntry(target, GetKey(target, string.Empty)));
        }

        public void GetTexts(Object target, string key, Dictionary<string, string> result)
        {
            Visit(target, GetKey(target, key), (textKey, text) =>
            {
                result[textKey] = text;
                return text;
            }, 0);
        }

        /// <summary>
        /// An asset is keyed by its name (its id in the game data), a component by its object's
        /// name and its type.
        /// </summary>
        private static string GetKey(Object target, string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                return key;
            }

            return LocalizationUtility.CleanUpKey(target is Component ? target.name + "." + target.GetType().Name : target.name);
        }

        /// <summary>
        /// Calls visit with the key and text of each non-empty text of value and stores the text it
        /// returns; gives back value, as structs are copies.
        /// </summary>
        private static object Visit(object value, string key, Func<string, string, string> visit, int depth)
        {
            for (Type type = value.GetType(); type != null && type != typeof(object) && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field) || field.IsDefined(typeof(NonLocalizedFieldAttribute), true))
                    {
                        continue;
                    }

                    object fieldValue = field.GetValue(value);
                    object newValue = VisitValue(fieldValue, field.FieldType, key + "." + LocalizationUtility.CleanUpKey(field.Name), visit, depth);
                    if (!ReferenceEquals(newValue, fieldValue))
                    {
                        field.SetValue(value, newValue);
                    }
                }
            }

            return value;
        }

        private static object VisitValue(object value, Type type, string key, Func<string, string, string> visit, int depth)
        {
            if (value == null)
            {
                return null;
            }

            if (type == typeof(string))
            {
                return string.IsNullOrEmpty((string) value) ? value : visit(key, (string) value);
            }

            if (value is IList list && type != typeof(string))
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                if (elementType == typeof(string) || IsNestedData(elementType))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        object item = list[i];
                        object newItem = VisitValue(item, elementType, key + "." + i, visit, depth);
                        if (!ReferenceEquals(newItem, item))
                        {
                            list[i] = newItem;
                        }
                    }
                }

                return value;
            }

            if (IsNestedData(type) && depth < MaxDepth)
            {
                return Visit(value, key, visit, depth + 1);
            }

            return value;
        }

        private static bool IsSerialized(FieldInfo field)
        {
            return !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));
        }

        /// <summary>
        /// Serializable data held by value: plain classes and structs, not engine objects.
        /// </summary>
        private static bool IsNestedData(Type type)
        {
            return type.IsSerializable && !type.IsPrimitive && !type.IsEnum && type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && !typeof(IList).IsAssignableFrom(type);
        }
    }
}
