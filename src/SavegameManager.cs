using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Puts the saved fields ([SavegameSerialized]) of each manager ([SavegameManagerObject]) of the
	/// scene back from a savegame.
	/// </summary>
	public class SavegameManager : ManagerBehaviour<SavegameManager>
	{
		private class SavedFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type type = objectType; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.IsDefined(typeof(SavegameSerializedAttribute), true))
						{
							members.Add(field);
						}
					}
				}

				// A plain data type without saved fields (e.g. the world parameters) is stored whole.
				if (members.Count == 0 && !typeof(UnityEngine.Object).IsAssignableFrom(objectType))
				{
					return base.GetSerializableMembers(objectType).FindAll(member => member is FieldInfo);
				}

				return members;
			}

			/// <summary>
			/// A dictionary keyed by objects (e.g. by players) cannot be written, as its keys would
			/// be saved as their names.
			/// </summary>
			protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
			{
				JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);
				Type keyType = contract.DictionaryKeyType;
				if (keyType != null && keyType != typeof(string) && !keyType.IsPrimitive && !keyType.IsEnum)
				{
					contract.Converter = new UnsavableConverter();
				}

				return contract;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		private class UnsavableConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return true;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new JsonSerializationException(value.GetType().Name + " cannot be saved.");
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				reader.Skip();
				return existingValue;
			}
		}

		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new SavedFieldsResolver(),
			Converters = { new GameDataReferenceConverter(true) }
		};

		/// <summary>
		/// A savegame of the running game: the module, the world as WorldInitializer loads it back,
		/// the world parameters and the saved fields of each manager, at the newest savegame version.
		/// </summary>
		public Savegame CreateSavegame()
		{
			World world = ManagerBehaviour<World>.instance;
			var worldData = new SavegameWorldData
			{
				sizeX = world.size,
				sizeY = world.size,
				height = Utils.CopyArray(world.height.heights),
				biomes = Array.ConvertAll(world.biomes.biomes, biome => (byte) biome),
				water = Utils.CopyArray(world.water.water),
				worldName = world.worldName,
				randomState = Utils.CopyArray((int[]) typeof(System.Random).GetField("_seedArray", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(world.deterministicRandom))
			};
			foreach (ResourceNode node in world.resourceNodes.resourceNodes)
			{
				if (node && node.prefab)
				{
					if (!worldData.resourceNodes.TryGetValue(node.prefab.name, out List<SavegameResourceNodeData> nodes))
					{
						nodes = new List<SavegameResourceNodeData>();
						worldData.resourceNodes[node.prefab.name] = nodes;
					}

					nodes.Add(node.GetSaveData());
				}
			}

			List<SavegameUpdaterSystem.Updater> updaters = new ReflectionBasedSavegameUpdaterLocator().FindUpdaters();
			var savegame = new Savegame
			{
				version = updaters.Count > 0 ? updaters[updaters.Count - 1].version : 0,
				module = CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.id,
				worldData = worldData,
				worldParameters = ManagerBehaviour<GameParametersManager>.instance.world
			};
			JsonSerializer serializer = JsonSerializer.Create(Settings);
			foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
			{
				if (behaviour.GetType().IsDefined(typeof(SavegameManagerObjectAttribute), true))
				{
					var fields = new JObject();
					foreach (JsonProperty property in ((JsonObjectContract) serializer.ContractResolver.ResolveContract(behaviour.GetType())).Properties)
					{
						object value = property.ValueProvider.GetValue(behaviour);
						try
						{
							fields[property.PropertyName] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
						}
						catch (JsonSerializationException)
						{
							// A field that refers to objects of the scene is left out, so loading
							// keeps the value the loaded world gives it.
						}
					}

					savegame.managers[behaviour.GetType().Name] = fields.ToString(Formatting.None);
				}
			}

			return savegame;
		}

		public IEnumerator<WorldLoadState> LoadSavegame(Savegame savegame)
		{
			var managers = new List<MonoBehaviour>();
			foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
			{
				if (behaviour.GetType().IsDefined(typeof(SavegameManagerObjectAttribute), true))
				{
					managers.Add(behaviour);
				}
			}

			for (int i = 0; i < managers.Count; i++)
			{
				yield return new WorldLoadState(managers[i].GetType().Name, i / (float) managers.Count);
				if (savegame.managers.TryGetValue(managers[i].GetType().Name, out string json))
				{
					JsonConvert.PopulateObject(json, managers[i], Settings);
				}
			}
		}
	}
}
