using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// Resolves the names content models refer to: game data assets by their id, and assets
	/// (media loaded by the AssetLoader, else game data) by name. A null or empty name gives null;
	/// a name that is not found gives null with a warning.
	/// </summary>
	public static class ContentCreationUtil
	{
		public static T ResolveGameDataAsset<T>(string name) where T : Object
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			T asset = GameData.instance.GetAsset<T>(name);
			if (!asset)
			{
				Debug.LogWarning("Content refers to a " + typeof(T).Name + " '" + name + "' that is not in the game data.");
			}

			return asset;
		}

		public static IEnumerable<T> ResolveGameDataAssets<T>(IEnumerable<string> names) where T : Object
		{
			return names.Select(ResolveGameDataAsset<T>);
		}

		public static T ResolveAsset<T>(string name) where T : Object
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			ModLoader modLoader = CachedManagerBehaviour<ModLoader>.instance;
			T asset = modLoader ? modLoader.assets.GetAsset<T>(name) : null;
			if (!asset && GameData.instance)
			{
				asset = GameData.instance.GetAsset<T>(name);
			}

			if (!asset)
			{
				Debug.LogWarning("Content refers to a " + typeof(T).Name + " asset '" + name + "' that is not loaded.");
			}

			return asset;
		}

		public static IEnumerable<T> ResolveAssets<T>(IEnumerable<string> names) where T : Object
		{
			return names.Select(ResolveAsset<T>);
		}

		/// <summary>
		/// Adds a copy of the visualization prefab as a child of go, under the prefab's name.
		/// </summary>
		public static void AddVisualization(string visualization, GameObject go)
		{
			GameObject prefab = ResolveAsset<GameObject>(visualization);
			if (!prefab)
			{
				return;
			}

			GameObject instance = Object.Instantiate(prefab, go.transform, false);
			instance.name = prefab.name;
		}
	}
}
