using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Every asset of the loaded game module, found by type, by name (the asset id), by data group
	/// and by category.
	/// </summary>
	public class GameData : ScriptableObject
	{
		public static GameData instance { get; private set; }
		public static GameData editorInstance => instance;

		/// <summary>
		/// Names of the data groups that categories are listed under.
		/// </summary>
		public List<DataCategory> buildingCategories => GetAssets<DataCategory>(nameof(buildingCategories));
		public List<DataCategory> productCategories => GetAssets<DataCategory>(nameof(productCategories));

		public List<UnityEngine.Object> assets = new List<UnityEngine.Object>();

		private readonly Dictionary<Type, List<UnityEngine.Object>> _byType = new Dictionary<Type, List<UnityEngine.Object>>();
		private readonly Dictionary<string, List<UnityEngine.Object>> _byName = new Dictionary<string, List<UnityEngine.Object>>();
		private readonly Dictionary<DataCategory, List<UnityEngine.Object>> _byCategory = new Dictionary<DataCategory, List<UnityEngine.Object>>();
		private readonly Dictionary<UnityEngine.Object, DataCategory> _categoryOf = new Dictionary<UnityEngine.Object, DataCategory>();
		private readonly HashSet<UnityEngine.Object> _notified = new HashSet<UnityEngine.Object>();

		private void OnEnable()
		{
			instance = this;
			foreach (UnityEngine.Object asset in assets.ToArray())
			{
				Index(asset);
			}
		}

		/// <summary>
		/// Adds an asset; it is found under its own type and every base type up to
		/// UnityEngine.Object, and under its name.
		/// </summary>
		public void AddAsset(UnityEngine.Object asset)
		{
			if (!asset || _categoryOf.ContainsKey(asset) || assets.Contains(asset))
			{
				return;
			}

			assets.Add(asset);
			Index(asset);
		}

		/// <summary>
		/// Tells the assets added since the last call that loading has finished: every
		/// IPreGameDataLoadedListener first, then every IGameDataLoadedListener in the execution
		/// order of its type's GameDataLoadedListener attribute.
		/// </summary>
		public void NotifyLoaded()
		{
			UnityEngine.Object[] loaded = assets.FindAll(asset => _notified.Add(asset)).ToArray();
			foreach (UnityEngine.Object asset in loaded)
			{
				(asset as IPreGameDataLoadedListener)?.OnPreGameDataLoaded();
			}

			var listeners = new List<IGameDataLoadedListener>();
			foreach (UnityEngine.Object asset in loaded)
			{
				if (asset is IGameDataLoadedListener listener)
				{
					listeners.Add(listener);
				}
			}

			// A stable sort keeps the load order among listeners of the same execution order.
			var ordered = new List<KeyValuePair<int, IGameDataLoadedListener>>();
			for (int i = 0; i < listeners.Count; i++)
			{
				ordered.Add(new KeyValuePair<int, IGameDataLoadedListener>(i, listeners[i]));
			}

			ordered.Sort((a, b) =>
			{
				int order = GetExecutionOrder(a.Value).CompareTo(GetExecutionOrder(b.Value));
				return order != 0 ? order : a.Key.CompareTo(b.Key);
			});

			foreach (KeyValuePair<int, IGameDataLoadedListener> entry in ordered)
			{
				entry.Value.OnGameDataLoaded();
			}
		}

		private static int GetExecutionOrder(IGameDataLoadedListener listener)
		{
			var attribute = (GameDataLoadedListenerAttribute) Attribute.GetCustomAttribute(listener.GetType(), typeof(GameDataLoadedListenerAttribute));
			return attribute?.executionOrder ?? 0;
		}

		private void Index(UnityEngine.Object asset)
		{
			for (Type type = asset.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				GetList(_byType, type).Add(asset);
			}

			GetList(_byName, asset.name).Add(asset);
			FileUnderCategory(asset);
		}

		public ReadOnlyList<UnityEngine.Object> GetAssetsRO(Type type)
		{
			return new ReadOnlyList<UnityEngine.Object>(GetList(_byType, type));
		}

		/// <summary>
		/// The assets of a type whose data group (IGameDataObject.groupName) is the given one.
		/// </summary>
		public ReadOnlyList<UnityEngine.Object> GetAssetsRO(Type type, string groupName)
		{
			List<UnityEngine.Object> result = GetList(_byType, type).FindAll(asset => (asset as IGameDataObject)?.groupName == groupName);
			return new ReadOnlyList<UnityEngine.Object>(result);
		}

		/// <summary>
		/// The assets directly in a category.
		/// </summary>
		public ReadOnlyList<UnityEngine.Object> GetAssetsRO(DataCategory category)
		{
			return new ReadOnlyList<UnityEngine.Object>(GetList(_byCategory, category));
		}

		public List<T> GetAssets<T>() where T : UnityEngine.Object
		{
			var result = new List<T>();
			GetAssets(result);
			return result;
		}

		/// <summary>
		/// Appends the assets of type T to result.
		/// </summary>
		public void GetAssets<T>(List<T> result) where T : UnityEngine.Object
		{
			foreach (UnityEngine.Object asset in GetList(_byType, typeof(T)))
			{
				result.Add((T) asset);
			}
		}

		public List<T> GetAssets<T>(string groupName) where T : UnityEngine.Object
		{
			var result = new List<T>();
			foreach (UnityEngine.Object asset in GetAssetsRO(typeof(T), groupName))
			{
				result.Add((T) asset);
			}

			return result;
		}

		/// <summary>
		/// The assets of type T in the category or in any of its subcategories.
		/// </summary>
		public List<T> GetAssets<T>(DataCategory category) where T : UnityEngine.Object
		{
			var result = new List<T>();
			GetAssets(category, result);
			return result;
		}

		public List<T> GetAssets<T>(DataCategory category, List<T> result) where T : UnityEngine.Object
		{
			foreach (UnityEngine.Object asset in GetList(_byType, typeof(T)))
			{
				if (_categoryOf.TryGetValue(asset, out DataCategory assetCategory) && assetCategory && assetCategory.IsInCategory(category))
				{
					result.Add((T) asset);
				}
			}

			return result;
		}

		/// <summary>
		/// Null when no asset of type T has that id.
		/// </summary>
		public T GetAsset<T>(string id) where T : UnityEngine.Object
		{
			TryGetAsset(id, out T asset);
			return asset;
		}

		/// <summary>
		/// The asset of type T with the instance id, or null.
		/// </summary>
		public T GetAsset<T>(int instanceId) where T : UnityEngine.Object
		{
			foreach (UnityEngine.Object asset in GetList(_byType, typeof(T)))
			{
				if (asset.GetInstanceID() == instanceId)
				{
					return (T) asset;
				}
			}

			return null;
		}

		public bool TryGetAsset<T>(string id, out T asset) where T : UnityEngine.Object
		{
			if (id != null && _byName.TryGetValue(id, out List<UnityEngine.Object> named))
			{
				foreach (UnityEngine.Object candidate in named)
				{
					if (candidate is T typed)
					{
						asset = typed;
						return true;
					}
				}
			}

			asset = null;
			return false;
		}

		/// <summary>
		/// Files the asset again under its current category.
		/// </summary>
		public void UpdateAssetCategory(IGameDataObject asset)
		{
			FileUnderCategory(asset as UnityEngine.Object);
		}

		private void FileUnderCategory(UnityEngine.Object asset)
		{
			if (_categoryOf.TryGetValue(asset, out DataCategory oldCategory) && oldCategory)
			{
				GetList(_byCategory, oldCategory).Remove(asset);
			}

			DataCategory category = (asset as IGameDataObject)?.category;
			_categoryOf[asset] = category;
			if (category)
			{
				GetList(_byCategory, category).Add(asset);
			}
		}

		private static List<UnityEngine.Object> GetList<TKey>(Dictionary<TKey, List<UnityEngine.Object>> map, TKey key)
		{
			if (!map.TryGetValue(key, out List<UnityEngine.Object> list))
			{
				list = new List<UnityEngine.Object>();
				map[key] = list;
			}

			return list;
		}
	}
}
