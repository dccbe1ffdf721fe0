// Stands in for the Unity engine's asset deserialization: ScriptableObjects and prefabs kept as JSON files under the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// An asset file is data/PATH.json holding one object: "type" (a full type name), optionally "name", then its
	/// serialized fields by name. A prefab's type is UnityEngine.GameObject, or the component of its root that stands for
	/// it (as a prefab in game data does), with "components" (objects as above) and "children" (prefabs). A field that
	/// refers to an asset holds "@PATH", or holds the asset inline as an object; in a prefab, "#" refers to its root and
	/// "#CHILD/PATH" to an object below it ("#PATH:TYPE" to its component of that full type name, where the field takes any
	/// object). An asset with a field of its own named "type" gives its type as "$type", as does an
	/// object held by a [SerializeReference] field.
	/// </summary>
	internal static class JsonAssets
	{
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>The prefab whose fields are being read, for "#PATH" references to its own parts.</summary>
		private static GameObject prefabRoot;

		internal static string FilePath(string path)
		{
			string file = Path.Combine(Application.dataPath, path + ".json");
			return File.Exists(file) ? file : null;
		}

		internal static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out Object asset) && asset)
				return asset;
			string file = FilePath(path);
			if (file == null)
				return null;
			JObject json = JObject.Parse(File.ReadAllText(file));
			asset = Create(json, typeof(Object), Path.GetFileName(path), o => loaded[path] = o);
			loaded[path] = asset;
			return asset;
		}

		internal static IEnumerable<string> PathsIn(string folder)
		{
			string full = Path.Combine(Application.dataPath, folder);
			if (!Directory.Exists(full))
				yield break;
			foreach (string file in Directory.GetFiles(full, "*.json", SearchOption.AllDirectories))
			{
				string relative = file.Substring(Application.dataPath.Length).TrimStart('/', '\\');
				yield return relative.Substring(0, relative.Length - ".json".Length).Replace('\\', '/');
			}
		}

		internal static void Clear()
		{
			loaded.Clear();
		}

		/// <summary>Makes the object a JSON object describes; <paramref name="made"/> learns of it before its fields are read, so assets may refer to each other.</summary>
		private static Object Create(JObject json, Type fieldType, string defaultName, Action<Object> made)
		{
			JToken typeName = json["$type"] ?? json["type"];
			Type type = typeName != null ? FindType((string)typeName) : fieldType;
			string name = (string)json["name"] ?? defaultName;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = EngineLoop.CreatePrefab(name);
				made?.Invoke(prefab);
				FillPrefab(prefab, json);
				return type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
			}
			if (!typeof(ScriptableObject).IsAssignableFrom(type))
				throw new InvalidDataException("Asset '" + name + "' has type " + type + ", which is no ScriptableObject or prefab.");
			ScriptableObject asset = ScriptableObject.CreateInstance(type);
			asset.name = name;
			made?.Invoke(asset);
			Fill(asset, json);
			return asset;
		}

		/// <summary>Adds the components and children first, then reads the fields, so that fields may refer to parts of the same prefab.</summary>
		private static void FillPrefab(GameObject prefab, JObject json)
		{
			List<KeyValuePair<Component, JObject>> parts = new List<KeyValuePair<Component, JObject>>();
			AddParts(prefab, json, parts);
			GameObject outer = prefabRoot;
			prefabRoot = prefab;
			try
			{
				foreach (KeyValuePair<Component, JObject> part in parts)
					Fill(part.Key, part.Value);
			}
			finally
			{
				prefabRoot = outer;
			}
		}

		private static void AddParts(GameObject gameObject, JObject json, List<KeyValuePair<Component, JObject>> parts)
		{
			foreach (JObject component in (json["components"] as JArray) ?? new JArray())
				parts.Add(new KeyValuePair<Component, JObject>(gameObject.AddComponent(FindType((string)component["type"])), component));
			foreach (JObject child in (json["children"] as JArray) ?? new JArray())
			{
				GameObject childObject = EngineLoop.CreatePrefab((string)child["name"] ?? "GameObject");
				childObject.transform.SetParent(gameObject.transform, false);
				AddParts(childObject, child, parts);
			}
		}

		internal static void Overwrite(JObject json, object target)
		{
			Fill(target, json, false);
		}

		/// <summary>Reads the fields the JSON holds; with <paramref name="emptyAbsent"/>, as in loading an asset, a field it leaves out and that is null gets an empty value.</summary>
		private static void Fill(object target, JObject json, bool emptyAbsent = true)
		{
			foreach (FieldInfo field in SerializedFields.Of(target.GetType(), false))
			{
				if (json.TryGetValue(field.Name, out JToken token))
					field.SetValue(target, Read(token, field.FieldType));
			}
			if (emptyAbsent)
				SerializedFields.FillNulls(target);
		}

		private static object Read(JToken token, Type type)
		{
			if (token == null || token.Type == JTokenType.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
				return ReadReference(token, type);
			if (type.IsEnum && token.Type == JTokenType.String)
				return Enum.Parse(type, (string)token);
			if (type.IsArray)
			{
				JArray items = (JArray)token;
				Array array = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(Read(items[i], type.GetElementType()), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JToken item in (JArray)token)
					list.Add(Read(item, type.GetGenericArguments()[0]));
				return list;
			}
			if (token is JObject obj && !type.IsPrimitive && type != typeof(string))
			{
				// A field serialized by reference names the type of its object.
				object value = Activator.CreateInstance(obj["$type"] != null ? FindType((string)obj["$type"]) : type, true);
				Fill(value, obj);
				return value;
			}
			return token.ToObject(type);
		}

		private static Object ReadReference(JToken token, Type type)
		{
			if (token is JObject inline)
				return Create(inline, type, type.Name, null);
			string reference = (string)token;
			if (!string.IsNullOrEmpty(reference) && reference[0] == '#' && prefabRoot)
				return PrefabPart(reference.Substring(1), type);
			if (string.IsNullOrEmpty(reference) || reference[0] != '@')
				throw new InvalidDataException("An asset reference is written \"@path\", not \"" + reference + "\".");
			Object asset = Resources.Load(reference.Substring(1), type);
			if (!asset)
				throw new InvalidDataException("No asset of type " + type.Name + " at '" + reference.Substring(1) + "'.");
			return asset;
		}

		private static Object PrefabPart(string path, Type type)
		{
			int component = path.IndexOf(':');
			if (component >= 0)
			{
				type = FindType(path.Substring(component + 1));
				path = path.Substring(0, component);
			}
			Transform part = path.Length == 0 ? prefabRoot.transform : prefabRoot.transform.Find(path);
			Object found = part == null ? null : type == typeof(GameObject) || type == typeof(Object) ? (Object)part.gameObject : part.GetComponent(type);
			if (!found)
				throw new InvalidDataException("No " + type.Name + " at '#" + path + "' in prefab '" + prefabRoot.name + "'.");
			return found;
		}

		private static Type FindType(string fullName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(fullName, false);
				if (type != null)
					return type;
			}
			throw new InvalidDataException("No type named " + fullName + ".");
		}
	}
}
