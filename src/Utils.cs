using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace BelnoTor
{
	/// <summary>
	/// Small helpers for arrays, collections, components and the UI; most can be called as
	/// extension methods.
	/// </summary>
	public static class Utils
	{
		public static bool ArrayContains<T>(this T[] array, T item)
		{
			return array != null && Array.IndexOf(array, item) >= 0;
		}

		public static T[] CopyArray<T>(T[] array)
		{
			if (array == null)
			{
				return null;
			}

			var copy = new T[array.Length];
			Array.Copy(array, copy, array.Length);
			return copy;
		}

		/// <summary>
		/// Makes array at least size long (a null array becomes a new one); with
		/// createInstances, empty slots are filled with new objects.
		/// </summary>
		public static void InitializeOrResize<T>(ref T[] array, int size, bool createInstances = false)
		{
			if (array == null)
			{
				array = new T[size];
			}
			else if (array.Length < size)
			{
				Array.Resize(ref array, size);
			}

			if (createInstances)
			{
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i] == null)
					{
						array[i] = Activator.CreateInstance<T>();
					}
				}
			}
		}

		public static bool Any<T>(IEnumerable<T> items, Func<T, bool> predicate)
		{
			foreach (T item in items)
			{
				if (predicate(item))
				{
					return true;
				}
			}

			return false;
		}

		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (T item in items)
			{
				action(item);
			}
		}

		/// <summary>
		/// Lets a key-value pair be split as (key, value), as newer runtimes allow.
		/// </summary>
		public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
		{
			key = pair.Key;
			value = pair.Value;
		}

		/// <summary>
		/// Groups the items by key, keeping the order in which keys and items first appear.
		/// </summary>
		public static Dictionary<TKey, List<T>> ToMultiValueDictionary<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
		{
			Dictionary<TKey, List<T>> dictionary = new Dictionary<TKey, List<T>>();
			foreach (T item in items)
			{
				TKey key = keySelector(item);
				if (!dictionary.TryGetValue(key, out List<T> values))
				{
					values = new List<T>();
					dictionary.Add(key, values);
				}
				values.Add(item);
			}
			return dictionary;
		}

		/// <summary>
		/// The value of the key; a missing key gives defaultValue, or, when that is null, a new value that is stored
		/// under the key (callers add to the collection they get).
		/// </summary>
		public static TValue GetSafe<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
		{
			TValue value;
			if (dictionary.TryGetValue(key, out value))
			{
				return value;
			}

			if (defaultValue != null)
			{
				return defaultValue;
			}

			value = (TValue) Activator.CreateInstance(typeof(TValue), true);
			dictionary[key] = value;
			return value;
		}

		public static void SetSafe<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			dictionary[key] = value;
		}

		public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
		{
			set.UnionWith(items);
		}

		/// <summary>
		/// Shuffles the list in place (Fisher-Yates) with UnityEngine.Random.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
		}

		/// <summary>
		/// A random item of the list; deterministic draws from the world's seeded random, so the
		/// same seed gives the same picks.
		/// </summary>
		public static T RandomItem<T>(this IList<T> list, bool deterministic = false)
		{
			// An empty list gives the default value; callers such as TreeSpawner check the item.
			if (list.Count == 0)
			{
				return default(T);
			}

			return list[RandomIndex(list.Count, deterministic)];
		}

		public static T RandomElement<T>(this IEnumerable<T> items)
		{
			return new List<T>(items).RandomItem();
		}

		public static T RandomItemAndRemove<T>(List<T> list, bool deterministic = false)
		{
			int index = RandomIndex(list.Count, deterministic);
			T item = list[index];
			list.RemoveAt(index);
			return item;
		}

		private static int RandomIndex(int count, bool deterministic)
		{
			return deterministic ? ManagerBehaviour<World>.instance.deterministicRandom.Next(count) : UnityEngine.Random.Range(0, count);
		}

		/// <summary>
		/// True for null and for a destroyed engine object.
		/// </summary>
		public static bool IsNull(object obj)
		{
			var unityObject = obj as Object;
			return ReferenceEquals(unityObject, null) ? obj == null : !unityObject;
		}

		public static void Destroy(Object obj)
		{
			Object.Destroy(obj);
		}

		public static void DestroyAll<T>(this T[] objects) where T : Object
		{
			foreach (T obj in objects)
			{
				if (obj)
				{
					Object.Destroy(obj);
				}
			}
		}

		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			return component ? component : gameObject.AddComponent<T>();
		}

		public static T GetOrAddComponent<T>(this Component owner) where T : Component
		{
			return owner.gameObject.GetOrAddComponent<T>();
		}

		/// <summary>
		/// Adds a component of the original's type to the destination and copies into it the
		/// fields the engine would serialize (public or [SerializeField], not [NonSerialized]).
		/// </summary>
		public static T CopyComponent<T>(T original, GameObject destination) where T : Component
		{
			Type type = original.GetType();
			Component copy = destination.AddComponent(type);
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
					{
						field.SetValue(copy, field.GetValue(original));
					}
				}
			}

			return (T) copy;
		}

		/// <summary>
		/// Calls action for every TReceiver component of the object's GameObject and its children.
		/// </summary>
		public static void Invoke<TComponent, TReceiver>(this TComponent component, Action<TReceiver, TComponent> action) where TComponent : Component
		{
			List<TReceiver> receivers = ListPool<TReceiver>.Get();
			component.GetComponentsInChildren(receivers);
			foreach (TReceiver receiver in receivers)
			{
				action(receiver, component);
			}
			ListPool<TReceiver>.Return(receivers);
		}

		/// <summary>
		/// The first descendant (depth first) whose name starts with prefix, or null.
		/// </summary>
		public static Transform FindChildWithNameStartingWith(GameObject gameObject, string prefix)
		{
			foreach (Transform child in gameObject.transform)
			{
				if (child.name.StartsWith(prefix, StringComparison.Ordinal))
				{
					return child;
				}

				Transform found = FindChildWithNameStartingWith(child.gameObject, prefix);
				if (found)
				{
					return found;
				}
			}

			return null;
		}

		/// <summary>
		/// "Farm" becomes "Farm 2" and "Farm 2" becomes "Farm 3"; with brackets "Farm (2)".
		/// </summary>
		public static string IncreaseIndex(string name, bool brackets)
		{
			Match match = Regex.Match(name, brackets ? @"^(.*) \((\d+)\)$" : @"^(.*) (\d+)$");
			string baseName = match.Success ? match.Groups[1].Value : name;
			int index = match.Success ? int.Parse(match.Groups[2].Value) + 1 : 2;
			return brackets ? baseName + " (" + index + ")" : baseName + " " + index;
		}

		/// <summary>
		/// Replaces the characters that a file name may not hold with '_'.
		/// </summary>
		public static string ReplaceIllegalNameCharacters(string name)
		{
			foreach (char c in System.IO.Path.GetInvalidFileNameChars())
			{
				name = name.Replace(c, '_');
			}

			return name;
		}

		public static bool IsPointerOverUI()
		{
			return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
		}

		/// <summary>
		/// True while the selected UI object is a text input field, which then takes the keys.
		/// </summary>
		public static bool IsInputtingTextToUI()
		{
			GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
			return selected && selected.GetComponent<TMPro.TMP_InputField>();
		}
	}
}
