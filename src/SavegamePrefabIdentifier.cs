using System;

namespace BelnoTor
{
	/// <summary>
	/// Names a game data asset by its type and name, so a savegame can find it again.
	/// </summary>
	[Serializable]
	public struct SavegamePrefabIdentifier
	{
		public string typeName;

		public string name;

		public static SavegamePrefabIdentifier Create(Type type, string name)
		{
			return new SavegamePrefabIdentifier
			{
				typeName = type.FullName,
				name = name
			};
		}

		public static SavegamePrefabIdentifier Create(UnityEngine.Object prefab)
		{
			return SavegamePrefabIdentifier.Create(prefab.GetType(), prefab.name);
		}

		/// <summary>
		/// Looks the asset up among the game data of the stored type, then of its base types;
		/// null when none has the name.
		/// </summary>
		public UnityEngine.Object GetPrefab()
		{
			for (Type type = Type.GetType(this.typeName); type != null && type != typeof(UnityEngine.Object); type = type.BaseType)
			{
				foreach (UnityEngine.Object asset in GameData.instance.GetAssetsRO(type))
				{
					if (asset != null && asset.name == this.name)
					{
						return asset;
					}
				}
			}
			return null;
		}
	}
}
