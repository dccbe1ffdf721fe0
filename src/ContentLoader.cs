using System;
using System.Collections.Generic;
using System.IO;
using BelnoTor.ContentCreationModels;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelnoTor
{
	/// <summary>
	/// Loads the content files of mods into the game data. A file holds an entry, or an array of
	/// them, of the form {"type": entity or model type, "object": model data, "components": [...]}.
	/// The entities of one mod are all created first, then filled in, so they may refer to each
	/// other.
	/// </summary>
	public class ContentLoader : MonoBehaviour
	{
		private readonly List<KeyValuePair<IContentCreationModel, JArray>> _models = new List<KeyValuePair<IContentCreationModel, JArray>>();
		private readonly List<Object> _constructedObjects = new List<Object>();

		public void StartLoadingMod()
		{
			_models.Clear();
			_constructedObjects.Clear();
		}

		public void LoadContent(string file)
		{
			JToken root = JToken.Parse(File.ReadAllText(file));
			foreach (JToken entry in root is JArray entries ? entries : new JArray(root))
			{
				string typeName = (string) entry["type"];
				Type type = FindType(typeName);
				if (type == null)
				{
					throw new InvalidOperationException($"Content type {typeName} in {file} could not be found!");
				}

				// The type names either a model itself or an entity type with a registered model.
				Type modelType = typeof(IContentCreationModel).IsAssignableFrom(type) ? type : ContentCreationModelRegistry.GetModelTypeFor(type);
				if (modelType == null)
				{
					throw new InvalidOperationException($"Content creation model for type {type} could not be found!");
				}

				var model = (IContentCreationModel) entry["object"].ToObject(modelType);
				model.Construct(_constructedObjects);
				_models.Add(new KeyValuePair<IContentCreationModel, JArray>(model, entry["components"] as JArray));
			}
		}

		/// <summary>
		/// Adds the mod's entities to the game data (made if there is none yet), fills them in and
		/// tells them that they are loaded.
		/// </summary>
		public void FinishLoadingMod()
		{
			GameData data = GameData.instance ? GameData.instance : ScriptableObject.CreateInstance<GameData>();
			foreach (Object constructed in _constructedObjects)
			{
				data.AddAsset(constructed);
			}

			foreach (KeyValuePair<IContentCreationModel, JArray> model in _models)
			{
				model.Key.LoadData();
				if (model.Value != null)
				{
					model.Key.LoadComponents(model.Value);
				}

				model.Key.Validate();
			}

			// The entities were added before their data was filled in, so each is filed again
			// under the category it has now.
			foreach (Object constructed in _constructedObjects)
			{
				if (constructed is IGameDataObject gameDataObject)
				{
					data.UpdateAssetCategory(gameDataObject);
				}
			}

			data.NotifyLoaded();
			StartLoadingMod();
		}

		private static Type FindType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}

			Type type = Type.GetType(typeName);
			if (type != null)
			{
				return type;
			}

			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeName);
				if (type != null)
				{
					return type;
				}
			}

			return null;
		}
	}
}
