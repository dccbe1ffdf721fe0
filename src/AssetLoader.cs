using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The assets content can refer to by name: those of the game's asset manifests whose module
	/// may load (see DlcManager), and the files in the assets folders of mods: PNG images (as
	/// texture and sprite), tab-separated language files (.txt, .tsv, as ImportedLanguage) and
	/// exported worlds (.world, as WorldData).
	/// </summary>
	public class AssetLoader : MonoBehaviour
	{
		/// <summary>
		/// The Resources folder holding the asset manifests.
		/// </summary>
		public string manifestsPath = "AssetManifests";

		private readonly Dictionary<string, List<Object>> _assets = new Dictionary<string, List<Object>>();
		private readonly List<string> _queue = new List<string>();

		public void LoadAssets()
		{
			foreach (AssetManifest manifest in Resources.LoadAll<AssetManifest>(manifestsPath))
			{
				if (!DlcManager.CanLoadManifest(manifest))
				{
					continue;
				}

				foreach (Object asset in manifest.assets)
				{
					Add(asset);
				}
			}
		}

		public void QueueLoad(string file)
		{
			_queue.Add(file);
		}

		public void FlushQueue()
		{
			foreach (string file in _queue)
			{
				LoadFile(file);
			}

			_queue.Clear();
		}

		/// <summary>
		/// The asset of type T with that name, the last loaded first; null if there is none.
		/// </summary>
		public T GetAsset<T>(string name) where T : Object
		{
			if (_assets.TryGetValue(name, out List<Object> named))
			{
				for (int i = named.Count - 1; i >= 0; i--)
				{
					if (named[i] is T asset)
					{
						return asset;
					}
				}
			}

			return null;
		}

		private void LoadFile(string file)
		{
			string name = System.IO.Path.GetFileNameWithoutExtension(file);
			switch (System.IO.Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png":
					var texture = new Texture2D(2, 2);
					texture.LoadImage(File.ReadAllBytes(file));
					texture.name = name;
					Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					sprite.name = name;
					Add(texture);
					Add(sprite);
					break;
				case ".txt":
				case ".tsv":
					Add(ImportedLanguage.FromFile(file));
					break;
				case ".world":
					Add(WorldDataSerializer.Deserialize(file));
					break;
				default:
					Debug.LogWarning("Mod asset " + file + " is of a kind that cannot be loaded.");
					break;
			}
		}

		private void Add(Object asset)
		{
			if (!asset)
			{
				return;
			}

			if (!_assets.TryGetValue(asset.name, out List<Object> named))
			{
				named = new List<Object>();
				_assets[asset.name] = named;
			}

			named.Add(asset);
		}
	}
}
