// Stands in for the Unity engine's Resources: assets the host registers by path, and JSON assets and text files from the game's data folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		/// <summary>Makes an asset built in code (a prefab, a material, a ScriptableObject) loadable under a path.</summary>
		public static void Register(string path, Object asset)
		{
			registered[Normalize(path)] = asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>The asset registered under the path, else a TextAsset from a file of that name (any extension) under the data folder; null if none.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (registered.TryGetValue(Normalize(path), out Object asset) && asset && systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			Object json = JsonAssets.FilePath(Normalize(path)) != null && systemTypeInstance != typeof(TextAsset) ? JsonAssets.Load(Normalize(path)) : null;
			GameObject prefab = json as GameObject ?? (json as Component)?.gameObject;
			if (prefab != null && !systemTypeInstance.IsInstanceOfType(json) && (typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(GameObject)))
				json = systemTypeInstance == typeof(GameObject) ? prefab : prefab.GetComponent(systemTypeInstance);
			if (json && systemTypeInstance.IsInstanceOfType(json))
				return json;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(Normalize(path));
				if (file != null)
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			return null;
		}

		private static string FindFile(string path)
		{
			string full = Path.Combine(Application.dataPath, path);
			string folder = Path.GetDirectoryName(full);
			if (!Directory.Exists(folder))
				return null;
			string fileName = Path.GetFileName(full);
			foreach (string file in Directory.GetFiles(folder))
			{
				if (Path.GetFileNameWithoutExtension(file) == fileName)
					return file;
			}
			return null;
		}

		private static string Normalize(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		/// <summary>The JSON assets of the type in a folder under the data folder and its subfolders.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> assets = new List<T>();
			foreach (string assetPath in JsonAssets.PathsIn(Normalize(path)))
			{
				T asset = Load<T>(assetPath);
				if (asset)
					assets.Add(asset);
			}
			return assets.ToArray();
		}

		internal static void Clear()
		{
			registered.Clear();
			JsonAssets.Clear();
		}
	}
}
