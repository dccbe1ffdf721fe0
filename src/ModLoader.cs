/*
 * Finds mod folders locally and among Steam Workshop subscriptions, reads each desc.json into a
 * ModInstance, and loads the enabled ones in dependency-aware order. LoadMods drives this as an
 * iterator: FindMods, InitializeDisabledModNames, PreLoadMods, OrderModsInPlace, then DoLoadMods.
 * DoLoadMods loads each mod's code, assets and content, then calls OnAllModsLoaded on its Mod
 * components. Enabled state and manual order persist in PlayerPrefs as a comma-separated disabled
 * list plus one ModOrder_ integer per mod name. Failures go through OnModError, which logs them,
 * persists a disable outside debug builds, sets loadingModsFailed and raises modError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Harmony;
using Newtonsoft.Json;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace BelnoTor
{
	/// <summary>
	/// Runtime record of one discovered mod. dependencies is filled from description names during
	/// ordering, and mods collects the Mod components created from the mod's DLLs.
	/// </summary>
	[Serializable]
	public class ModInstance
	{
		public string modPath;
		public bool isEnabled;
		public ModDesc description;
		public List<ModInstance> dependencies = new List<ModInstance>();
		public List<Mod> mods = new List<Mod>();
	}

	public class ModLoader : PersistentManagerBehaviour<ModLoader>
	{
		private const string HARMONY_ID = "com.riseofindustry.allarel";
		private const string DISABLED_MODS_PPKEY = "BelnoTor.ModLoader.DISABLED_MODS_PPKEY";
		private const char DISABLED_MODS_STRING_SEPARATOR = ',';
		private const string MOD_ORDER_KEY_PREFIX = "ModOrder_";

		enum ModPreLoadingResult
		{
			SUCCEEDED,
			DESCRIPTION_JSON_NOT_FOUND,
			DESCRIPTION_PARSING_ERROR
		}
		
		/// <summary>
		/// Kept in a static field so every Sort call reuses one delegate.
		/// </summary>
		static readonly Comparison<ModInstance> _loadOrderComparison = CompareModLoadOrder;

		public string modsPath = "Mods";

		public Transform prefabsFolder;

		[Header("DEBUG")] public bool debugSkipLocalModsLoading;
		public bool debugSkipSteamModsLoading;

		public Harmony.HarmonyInstance harmony { get; private set; }
		public CodeLoader code => _code.Get(this);
		public AssetLoader assets => _assets.Get(this);
		public ContentLoader content => _content.Get(this);
		/// <summary>
		/// Counts mods that passed preloading as enabled, not mods whose loading succeeded.
		/// </summary>
		public bool hasEnabledMods => loadedMods.Count > 0;

		public List<ModInstance> allMods = new List<ModInstance>();
		public List<ModInstance> loadedMods = new List<ModInstance>();
		public List<ModInstance> disabledMods = new List<ModInstance>();
		private List<string> _disabledModNames = new List<string>();
		private LazyComponentRef<CodeLoader> _code;
		private LazyComponentRef<AssetLoader> _assets;
		private LazyComponentRef<ContentLoader> _content;

		public bool loadingModsFailed { get; private set; }

		public event ModErrorEventHandler modError;

		/// <summary>
		/// Appends the name to the stored list and marks the instance disabled. loadedMods is not
		/// touched, so the change only matters the next time LoadMods runs.
		/// </summary>
		public void DisableMod(ModInstance mod)
		{
			var disabled = PlayerPrefs.GetString(DISABLED_MODS_PPKEY)
				.Split(DISABLED_MODS_STRING_SEPARATOR)
				.Concat(new[] {mod.description.name});
			PlayerPrefs.SetString(DISABLED_MODS_PPKEY, string.Join("" + DISABLED_MODS_STRING_SEPARATOR, disabled));
			mod.isEnabled = false;
		}

		/// <summary>
		/// Rewrites the stored list without any entry equal to this name, so repeated disables of
		/// the same mod are all removed.
		/// </summary>
		public void EnableMod(ModInstance mod)
		{
			var disabled = PlayerPrefs.GetString(DISABLED_MODS_PPKEY)
				.Split(DISABLED_MODS_STRING_SEPARATOR)
				.Where(x => x != mod.description.name);
			PlayerPrefs.SetString(DISABLED_MODS_PPKEY, string.Join("" + DISABLED_MODS_STRING_SEPARATOR, disabled));
			mod.isEnabled = true;
		}

		/// <summary>
		/// With ordered true the result follows OrderMods; otherwise allMods is copied in discovery
		/// order. Items are appended to preAlloc, or to a list from ListPool when preAlloc is null.
		/// </summary>
		public List<ModInstance> GetAllMods(bool ordered = true, List<ModInstance> preAlloc = null)
		{
			if (ordered)
				return OrderMods(allMods, preAlloc);
			
			ListPool<ModInstance>.GetIfNull(ref preAlloc);
			foreach (var mod in allMods)
				preAlloc.Add(mod);
			return preAlloc;
		}

		public List<ModInstance> GetEnabledMods(List<ModInstance> preAlloc = null)
		{
			ListPool<ModInstance>.GetIfNull(ref preAlloc);
			foreach (var mod in loadedMods)
				preAlloc.Add(mod);
			return preAlloc;
		}

		/// <summary>
		/// Saves each mod's index in the given list as its load order, but only for mods with no
		/// resolved dependencies. For example, [B, A, C] with C depending on A stores B=0 and A=1
		/// and nothing for C, because OrderMods places dependents by the topological sort instead.
		/// </summary>
		public void SetModOrder(List<ModInstance> orderedMods)
		{
			for (var i = 0; i < orderedMods.Count; i++)
			{
				var mod = orderedMods[i];
				if (mod.dependencies.Count == 0)
				{
					PlayerPrefs.SetInt(MOD_ORDER_KEY_PREFIX + mod.description.name, i);
				}
			}
		}

		public int GetModOrder(ModInstance mod)
		{
			// -1 marks a mod that was never ordered, so it sorts ahead of every saved position.
			return PlayerPrefs.GetInt(MOD_ORDER_KEY_PREFIX + mod.description.name, -1);
		}

		#region Steps

		/// <summary>
		/// The harmony property stays null until this runs.
		/// </summary>
		public void InitializeModdingApi()
		{
			harmony = HarmonyInstance.Create(HARMONY_ID);
		}

		public void LoadAssets()
		{
			assets.LoadAssets();
		}

		/// <summary>
		/// Nothing happens until the caller enumerates the result, and each yielded value is a
		/// point where a frame can pass. The sequence ends early without loading anything when a
		/// desc.json fails to parse or no mod is enabled.
		/// </summary>
		public IEnumerable LoadMods(Action<string, float> statusUpdateCallback = null)
		{
			loadingModsFailed = false;

			// Get mod paths
			var modPaths = new List<string>();
			FindMods(modPaths);
			
			// Check if mods should be deactivated
			InitializeDisabledModNames();
			if (!PreLoadMods(modPaths))
				yield break;

			// Order and disable mods
			OrderModsInPlace(loadedMods);
			if (loadedMods.Count <= 0)
				yield break;

			// Actually load mods now
			foreach (var enumeration in DoLoadMods(statusUpdateCallback))
				yield return enumeration;
		}

		private void FindMods(List<string> mods)
		{
			var hasLocalMods = Directory.Exists(modsPath);
			var steamInitialized = false;
			steamInitialized = SteamManager.Initialized;

			// Find local mods
			if (hasLocalMods)
			{
				mods.AddRange(Directory.GetDirectories(modsPath));
			}

			// Find steam mods
			if (steamInitialized)
			{
				FindSteamMods(mods);
			}
		}

		/// <summary>
		/// Collects the install folders of subscribed Workshop items. Items that report no folder,
		/// or a folder that doesn't exist, are skipped. 1000 is the folder path buffer size passed
		/// to Steamworks.
		/// </summary>
		private static void FindSteamMods(List<string> mods)
		{
			var count = SteamUGC.GetNumSubscribedItems();
			var workshopids = new PublishedFileId_t[count];
			// The returned count can be smaller than the array, so the loop bounds on it rather
			// than on count.
			var itemsCount = SteamUGC.GetSubscribedItems(workshopids, count);

			for (uint i = 0; i < itemsCount; i++)
			{
				ulong sizeOnDisk;
				string folderPath;
				uint timestamp;

				SteamUGC.GetItemInstallInfo(workshopids[i], out sizeOnDisk, out folderPath, 1000, out timestamp);

				if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
					mods.Add(folderPath);
			}
		}

		private void InitializeDisabledModNames()
		{
			_disabledModNames.Clear();
			// The empty check keeps the split from adding a single empty name when nothing is
			// stored.
			if (!string.IsNullOrEmpty(PlayerPrefs.GetString(DISABLED_MODS_PPKEY, string.Empty)))
				_disabledModNames.AddRange(PlayerPrefs.GetString(DISABLED_MODS_PPKEY).Split(DISABLED_MODS_STRING_SEPARATOR));
		}

		/// <summary>
		/// A folder without desc.json is skipped. A desc.json that fails to parse stops preloading
		/// of the remaining folders, and through LoadMods it cancels loading entirely.
		/// </summary>
		private bool PreLoadMods(List<string> modPaths)
		{
			foreach (var modPath in modPaths)
			{
				ModPreLoadingResult result;
				if (!PreLoadMod(modPath, out result))
				{
					if (result == ModPreLoadingResult.DESCRIPTION_PARSING_ERROR)
						return false;
				}
			}

			return true;
		}

		private bool PreLoadMod(string path, out ModPreLoadingResult result)
		{
			var descFilePath = Path.Combine(path, "desc.json");
			if (!File.Exists(descFilePath))
			{
				Debug.Log("PreLoadMod: Is not a mod, or mod without desc.json at '" + path + "'");
				result = ModPreLoadingResult.DESCRIPTION_JSON_NOT_FOUND;
				return false;
			}
			
			// Read mod description
			ModDesc description;	
			try
			{
				description = JsonConvert.DeserializeObject<ModDesc>(File.ReadAllText(descFilePath));
			}
			catch (Exception e)
			{
				// No ModInstance exists yet, so the error carries a null mod; nothing is disabled
				// and the popup only gets the path.
				OnModError(null, path, e);
				result = ModPreLoadingResult.DESCRIPTION_PARSING_ERROR;
				return false;
			}

			var mod = new ModInstance
			{
				modPath = path,
				description = description,
				isEnabled = !_disabledModNames.Contains(description.name),
			};
			
			allMods.Add(mod);
			if (mod.isEnabled)
				loadedMods.Add(mod);
			else
				disabledMods.Add(mod);

			result = ModPreLoadingResult.SUCCEEDED;
			return true;
		}

		private IEnumerable DoLoadMods(Action<string, float> statusUpdateCallback)
		{
			// Loading mods
			var progressPerMod = 0.5f / loadedMods.Count;
			var progress = 0f;
			foreach (var modInstance in loadedMods)
			{
				Debug.Log("Loading mod " + modInstance.description.name + ".");
				statusUpdateCallback?.Invoke("Loading mod " + modInstance.description.name, progress);
				
				// Let the main thread do something
				yield return null;

				try
				{
					LoadMod(modInstance.modPath, modInstance);
				}
				catch (Exception e)
				{
					OnModError(modInstance, modInstance.modPath, e);
					// One failing mod ends the whole sequence, so mods after it in the order are
					// not loaded.
					yield break;
				}

				progress += progressPerMod;
			}

			// Notify mods that they're all loaded
			foreach (var modInstance in loadedMods)
			{
				statusUpdateCallback?.Invoke("Finalizing mod " + modInstance.description.name + " initialization.", progress);
				
				// Let the main thread do something
				yield return null;
				
				// This pass starts only after every enabled mod's code, assets and content have
				// loaded in the first loop.
				foreach (var mod in modInstance.mods)
				{
					try
					{
						mod.OnAllModsLoaded();
					}
					catch (Exception e)
					{
						OnModError(modInstance, modInstance.modPath, e);
						yield break;
					}
				}

				progress += progressPerMod;
			}
		}

		/// <summary>
		/// Each mod loads code first, then assets, then content; a missing subfolder is skipped.
		/// </summary>
		private void LoadMod(string path, ModInstance modInstance)
		{
			// Load code
			var codeFolder = Path.Combine(path, "code");
			if (Directory.Exists(codeFolder))
			{
				LoadCode(codeFolder, modInstance);
			}

			// Load assets
			var assetsFolder = Path.Combine(path, "assets");
			if (Directory.Exists(assetsFolder))
			{
				LoadAssets(assetsFolder);
			}
			
			// Load content
			var contentFolder = Path.Combine(path, "content");
			if (Directory.Exists(contentFolder))
			{
				LoadContent(contentFolder);
			}
		}

		private void LoadCode(string path, ModInstance modInstance)
		{
			// One pooled list is reused for every DLL and cleared after each, so each DLL's types
			// are added once.
			var modTypes = ListPool<Type>.Get();
			foreach (var file in Directory.GetFiles(path))
			{
				// Load dll
				if (Path.GetExtension(file).Equals(".dll"))
				{
					code.LoadDLL(file, modTypes);

					foreach (var modType in modTypes)
					{
						// Add a component of that type to the ModLoader game object
						var mod = (Mod) gameObject.AddComponent(modType);
						mod.OnModWasLoaded();

						modInstance.mods.Add(mod);
					}

					modTypes.Clear();
				}
			}
			ListPool<Type>.Return(modTypes);
		}

		private void LoadAssets(string path)
		{
			foreach (var file in Directory.GetFiles(path))
			{
				// Every file is queued regardless of extension, then all of them load in one
				// flush.
				assets.QueueLoad(file);
			}
			assets.FlushQueue();
		}

		private void LoadContent(string path)
		{
			// StartLoadingMod and FinishLoadingMod bracket the mod's .json files; other extensions
			// are ignored.
			content.StartLoadingMod();
			foreach (var file in Directory.GetFiles(path))
			{
				if (Path.GetExtension(file).Equals(".json"))
				{
					content.LoadContent(file);
				}
			}
			content.FinishLoadingMod();
		}

		#endregion
		
		private void OnModError(ModInstance mod, string path, Exception e)
		{
			Debug.LogException(e);

			// If we're not in debug mode, disable the offending mod
			// so our users can continue to play the game
			if (!Debug.isDebugBuild && mod != null)
				DisableMod(mod);
			
			loadingModsFailed = true;
			modError?.Invoke(mod, path, e);
		}

		/// <summary>
		/// Splits mods by whether their description lists dependencies. Dependency names are
		/// resolved against loadedMods only, so a disabled or unknown dependency is logged and left
		/// out. Dependents are topologically sorted by their resolved dependencies, independent
		/// mods are sorted by saved order, and the independent mods come first in the result. For
		/// example, A with order 1, B with order 0, and C depending on A yields B, A, C.
		/// </summary>
		public List<ModInstance> OrderMods(List<ModInstance> mods, List<ModInstance> preAlloc = null)
		{
			ListPool<ModInstance>.GetIfNull(ref preAlloc);

			var independentMods = ListPool<ModInstance>.Get();
			var dependentMods = ListPool<ModInstance>.Get();

			try
			{
				// First partition mods into the two lists
				foreach (var mod in mods)
				{
					// Mod descriptions use names for mod dependency management
					// But the actual ModInstance definition has a list of resolved
					// dependencies that we want to use instead
					if (mod.description.dependencies.Count == 0)
					{
						independentMods.Add(mod);
					}
					else
					{
						// Resolve mod description's dependencies
						mod.dependencies.Clear();
						foreach (var depName in mod.description.dependencies)
						{
							// All we have is the name of the mod.
							// We have to iterate over all mods to find the right one.
							ModInstance dep = null;
							foreach (var tmp in loadedMods)
							{
								if (tmp.description.name.Equals(depName))
								{
									dep = tmp;
									break;
								}
							}

							if (dep == null)
								Debug.LogError("Couldn't resolve dependency " + depName + " of " + mod.description.name + ".");
							else
								mod.dependencies.Add(dep);
						}
						dependentMods.Add(mod);
					}
				}

				dependentMods = TopologicalSort.TSort(dependentMods, mod => mod.dependencies, true).ToList();

				// Now sort the independent list
				independentMods.Sort(_loadOrderComparison);
				
				// Merge lists
				foreach (var mod in independentMods)
					preAlloc.Add(mod);
				foreach (var mod in dependentMods)
					preAlloc.Add(mod);

				return preAlloc;
			}
			finally
			{
				// Returned in finally so the pool gets the temporary lists back even if sorting
				// throws.
				ListPool<ModInstance>.Return(independentMods);
				ListPool<ModInstance>.Return(dependentMods);
			}
		}

		public void OrderModsInPlace(List<ModInstance> mods)
		{
			// OrderMods fills a pooled list; its items are copied back into mods and the list is
			// returned to the pool.
			var ordered = OrderMods(mods);

			mods.Clear();
			foreach (var mod in ordered)
				mods.Add(mod);
			
			ListPool<ModInstance>.Return(ordered);
		}

		private static int CompareModLoadOrder(ModInstance x, ModInstance y)
		{
			// Static because it is used as a cached delegate, so it reads saved positions through
			// the singleton.
			return instance.GetModOrder(x).CompareTo(instance.GetModOrder(y));
		}
	}
}
