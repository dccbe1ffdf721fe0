using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The game modules that can be played and the one in use, whose assets make up the game
	/// data.
	/// </summary>
	public class GameModuleRepository : CachedManagerBehaviour<GameModuleRepository>
	{
		public List<GameModule> modules = new List<GameModule>();
		public GameModule defaultModule;

		public GameModule currentModule { get; private set; }

		/// <summary>
		/// Null when no known module has that id.
		/// </summary>
		public GameModule GetModule(string id)
		{
			if (defaultModule && defaultModule.id == id)
			{
				return defaultModule;
			}

			return modules.Find(module => module && module.id == id);
		}

		/// <summary>
		/// Makes the module current (the default module for null) and adds its assets to the game
		/// data, creating the game data when there is none yet.
		/// </summary>
		public void SetModule(GameModule module)
		{
			if (!module)
			{
				module = defaultModule;
			}

			currentModule = module;
			GameData data = GameData.instance ? GameData.instance : ScriptableObject.CreateInstance<GameData>();
			foreach (UnityEngine.Object asset in module.assets)
			{
				data.AddAsset(asset);
			}

			data.NotifyLoaded();
		}
	}
}
