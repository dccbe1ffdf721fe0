using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Writes the running game into a savegame and puts it back. Each manager of the scene marked
	/// [SavegameManagerObject] is saved, in its queue order, with its [SavegameSerialized] fields and
	/// the entities ([SavegameEntityObject]) of its [SavegameEntityList]s; an entity with its GUID,
	/// the parameters of its [SavegameEntityConstructor], its saved fields and those of its
	/// [SavegameEntityComponent]s. A saved field holding an entity or entity component is stored as
	/// its GUID, an asset of the game data as its SavegamePrefabIdentifier, an ISavegameSerializable
	/// as what it writes, any other object ([SavegameSpecialSerialized] or a plain serializable one)
	/// as its own fields, once (where it is held again, by its id), and collections element by element.
	/// </summary>
	public class SavegameManager : ManagerBehaviour<SavegameManager>
	{
		/// <summary>A saved entity or entity component of the same savegame.</summary>
		[Serializable]
		private struct EntityReference
		{
			public Guid guid;
		}

		/// <summary>An object written earlier in the same savegame, by its id.</summary>
		[Serializable]
		private struct ObjectReference
		{
			public long id;
		}

		/// <summary>What an ISavegameSerializable wrote of itself.</summary>
		[Serializable]
		private class SerializableData
		{
			public string typeName;
			public byte[] data;
		}

		/// <summary>The key of a written object's id among its fields, a name no field has.</summary>
		private const string ObjectIdField = "#id";

		private static readonly Dictionary<Type, List<FieldInfo>> SavedFields = new Dictionary<Type, List<FieldInfo>>();
		private static readonly Dictionary<Type, bool> PlainTypes = new Dictionary<Type, bool>();
		private static readonly Type[] Collections = { typeof(List<>), typeof(HashSet<>), typeof(Queue<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>) };

		private readonly HashSet<UnityEngine.Object> _entities = new HashSet<UnityEngine.Object>();
		private readonly List<object> _loaded = new List<object>();
		private readonly Dictionary<long, object> _loadedById = new Dictionary<long, object>();
		private ObjectIDGenerator _ids = new ObjectIDGenerator();

		/// <summary>
		/// A savegame of the running game: the module, the world as WorldInitializer loads it back,
		/// the world parameters and the managers with their entities, at the newest savegame version.
		/// </summary>
		public Savegame CreateSavegame()
		{
			List<SavegameUpdaterSystem.Updater> updaters = new ReflectionBasedSavegameUpdaterLocator().FindUpdaters();
			var savegame = new Savegame
			{
				version = updaters.Count > 0 ? updaters[updaters.Count - 1].version : 0,
				module = CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.id,
				worldData = CreateWorldData(),
				worldParameters = ManagerBehaviour<GameParametersManager>.instance.world
			};
			List<MonoBehaviour> managers = FindManagers();
			_entities.Clear();
			_ids = new ObjectIDGenerator();
			foreach (MonoBehaviour manager in managers)
			{
				foreach (MonoBehaviour entity in GetEntities(manager))
				{
					_entities.Add(entity);
					_entities.UnionWith(GetEntityComponents(entity));
				}
			}

			var written = new HashSet<MonoBehaviour>();
			foreach (MonoBehaviour manager in managers)
			{
				var data = new ManagerSaveData { typeName = manager.GetType().FullName, fields = SaveFields(manager) };
				data.entities = GetEntities(manager).Where(written.Add).Select(SaveEntity).ToArray();
				savegame.managers.Add(data);
			}

			_entities.Clear();
			return savegame;
		}

		/// <summary>
		/// Puts the saved managers back: first every entity is made again through its constructor,
		/// so that references between them resolve, then the saved fields are set, and last each
		/// loaded object that has them gets OnSavegameDeserialize, InitializeAfterSavegameLoad and
		/// AfterSavegameLoad.
		/// </summary>
		public IEnumerator<WorldLoadState> LoadSavegame(Savegame savegame)
		{
			List<MonoBehaviour> managers = FindManagers();
			// The loaded resource nodes and network tiles set no block reasons of their own.
			Array.Copy(savegame.worldData.blocked, World.Block.blocked, World.Block.blocked.Length);
			var objects = new List<KeyValuePair<object, ObjectSaveData>>();
			_loaded.Clear();
			_loadedById.Clear();
			for (int i = 0; i < savegame.managers.Count; i++)
			{
				ManagerSaveData data = savegame.managers[i];
				yield return new WorldLoadState(data.typeName, 0.5f * i / savegame.managers.Count);
				MonoBehaviour manager = managers.Find(m => m.GetType().FullName == data.typeName);
				if (manager)
				{
					objects.Add(new KeyValuePair<object, ObjectSaveData>(manager, data));
				}

				foreach (EntitySaveData entity in data.entities)
				{
					try
					{
						objects.AddRange(CreateEntity(entity));
					}
					catch (Exception e)
					{
						Debug.LogError("The savegame's " + entity.typeName + " could not be made again.");
						Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
					}
				}
			}

			for (int i = 0; i < objects.Count; i++)
			{
				if (i % 100 == 0)
				{
					yield return new WorldLoadState(objects[i].Value.typeName, 0.5f + 0.5f * i / objects.Count);
				}

				_loaded.Add(objects[i].Key);
				LoadFields(objects[i].Key, objects[i].Value.fields);
			}

			foreach (string hook in new[] { "OnSavegameDeserialize", "InitializeAfterSavegameLoad", "AfterSavegameLoad" })
			{
				foreach (object loaded in _loaded)
				{
					try
					{
						Call(loaded, hook);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e);
					}
				}
			}

			_loaded.Clear();
		}

		private static SavegameWorldData CreateWorldData()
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
				randomState = Utils.CopyArray((int[]) typeof(System.Random).GetField("_seedArray", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(world.deterministicRandom)),
				blocked = Utils.CopyArray(world.block.blocked)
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

			return worldData;
		}

		/// <summary>The scene's saved managers, lowest queue first.</summary>
		private static List<MonoBehaviour> FindManagers()
		{
			return FindObjectsOfType<MonoBehaviour>()
				.Where(behaviour => behaviour.GetType().IsDefined(typeof(SavegameManagerObjectAttribute), true))
				.OrderBy(behaviour => ((SavegameManagerObjectAttribute) Attribute.GetCustomAttribute(behaviour.GetType(), typeof(SavegameManagerObjectAttribute))).queue)
				.ToList();
		}

		private static IEnumerable<MonoBehaviour> GetEntities(MonoBehaviour manager)
		{
			foreach (FieldInfo field in AllFields(manager.GetType()).Where(f => f.IsDefined(typeof(SavegameEntityListAttribute), true)))
			{
				if (field.GetValue(manager) is IEnumerable list)
				{
					foreach (MonoBehaviour entity in list.OfType<MonoBehaviour>().ToList())
					{
						if (entity && entity.GetType().IsDefined(typeof(SavegameEntityObjectAttribute), true))
						{
							yield return entity;
						}
					}
				}
			}
		}

		private static List<MonoBehaviour> GetEntityComponents(MonoBehaviour entity)
		{
			return entity.GetComponentsInChildren<MonoBehaviour>(true)
				.Where(component => component.GetType().IsDefined(typeof(SavegameEntityComponentAttribute), true))
				.ToList();
		}

		private EntitySaveData SaveEntity(MonoBehaviour entity)
		{
			FieldInfo parameters = AllFields(entity.GetType()).FirstOrDefault(f => f.IsDefined(typeof(SavegameConstructorParamsAttribute), true));
			return new EntitySaveData
			{
				typeName = entity.GetType().FullName,
				guid = GuidMapper.instance.GetGUIDForObject(entity),
				fields = SaveFields(entity),
				constructorParams = (object[]) parameters?.GetValue(entity) ?? new object[0],
				components = GetEntityComponents(entity).Select(component => new EntityComponentSaveData
				{
					typeName = component.GetType().FullName,
					guid = GuidMapper.instance.GetGUIDForObject(component),
					fields = SaveFields(component)
				}).ToArray()
			};
		}

		/// <summary>
		/// Makes the entity again through its constructor with the saved parameters and gives it and
		/// its components their saved GUIDs; the objects whose fields are to be loaded.
		/// </summary>
		private IEnumerable<KeyValuePair<object, ObjectSaveData>> CreateEntity(EntitySaveData data)
		{
			Type type = ResolveType(data.typeName);
			MethodInfo constructor = null;
			for (Type t = type; t != null && constructor == null; t = t.BaseType)
			{
				constructor = t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.IsDefined(typeof(SavegameEntityConstructorAttribute), true));
			}

			if (constructor == null)
			{
				throw new MissingMethodException(data.typeName + " has no savegame entity constructor.");
			}

			ParameterInfo[] parameters = constructor.GetParameters();
			var args = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				args[i] = i < data.constructorParams.Length ? LoadValue(data.constructorParams[i], parameters[i].ParameterType)
					: parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
			}

			var entity = (MonoBehaviour) constructor.Invoke(null, args);
			GuidMapper.instance.Register(entity, data.guid);
			var objects = new List<KeyValuePair<object, ObjectSaveData>> { new KeyValuePair<object, ObjectSaveData>(entity, data) };
			List<MonoBehaviour> components = GetEntityComponents(entity);
			foreach (EntityComponentSaveData componentData in data.components)
			{
				MonoBehaviour component = components.Find(c => c.GetType().FullName == componentData.typeName);
				if (component)
				{
					components.Remove(component);
					GuidMapper.instance.Register(component, componentData.guid);
					objects.Add(new KeyValuePair<object, ObjectSaveData>(component, componentData));
				}
			}

			return objects;
		}

		private Dictionary<string, object> SaveFields(object obj)
		{
			Call(obj, "OnSavegameSerialize");
			var fields = new Dictionary<string, object>();
			foreach (FieldInfo field in GetSavedFields(obj.GetType()))
			{
				fields[field.Name] = SaveValue(field.GetValue(obj));
			}

			return fields;
		}

		private void LoadFields(object obj, Dictionary<string, object> fields)
		{
			foreach (FieldInfo field in GetSavedFields(obj.GetType()))
			{
				if (fields.TryGetValue(field.Name, out object saved))
				{
					try
					{
						field.SetValue(obj, LoadValue(saved, field.FieldType));
					}
					catch (Exception e)
					{
						Debug.LogWarning("The savegame's " + obj.GetType().Name + "." + field.Name + " could not be loaded: " + e.Message);
					}
				}
			}
		}

		private object SaveValue(object value)
		{
			if (value == null || value is Delegate)
			{
				return null;
			}

			if (value is UnityEngine.Object asset)
			{
				if (!asset)
				{
					return null;
				}

				if (_entities.Contains(asset))
				{
					return new EntityReference { guid = GuidMapper.instance.GetGUIDForObject(asset) };
				}

				return GameData.instance.assets.Contains(asset) ? SavegamePrefabIdentifier.Create(asset) : null;
			}

			Type type = value.GetType();
			if (value is ISavegameSerializable serializable)
			{
				using (var stream = new MemoryStream())
				using (var writer = new BinaryWriter(stream))
				{
					serializable.Serialize(writer);
					writer.Flush();
					return new SerializableData { typeName = TypeName(type), data = stream.ToArray() };
				}
			}

			if (IsPlain(type))
			{
				return value;
			}

			if (value is IDictionary dictionary)
			{
				var items = new List<object>();
				foreach (DictionaryEntry entry in dictionary)
				{
					items.Add(SaveValue(entry.Key));
					items.Add(SaveValue(entry.Value));
				}

				return items.ToArray();
			}

			if (value is IEnumerable collection && IsCollection(type))
			{
				return collection.Cast<object>().Select(SaveValue).ToArray();
			}

			// An object held in several places (a contract offered and auctioned) is written once and
			// referred to by its id after that.
			long id = _ids.GetId(value, out bool first);
			if (!first)
			{
				return new ObjectReference { id = id };
			}

			var data = new ObjectSaveData { typeName = TypeName(type), fields = SaveFields(value) };
			data.fields[ObjectIdField] = id;
			return data;
		}

		private object LoadValue(object saved, Type type)
		{
			object value = saved;
			switch (saved)
			{
				case EntityReference reference:
					value = GuidMapper.instance.GetObjectByGuid<object>(reference.guid);
					break;
				case Guid guid when type != typeof(Guid):
					value = GuidMapper.instance.GetObjectByGuid<object>(guid);
					break;
				case SavegamePrefabIdentifier identifier when type != typeof(SavegamePrefabIdentifier):
					value = identifier.GetPrefab();
					break;
				case SerializableData serializable:
					var created = (ISavegameSerializable) Create(ResolveType(serializable.typeName));
					created.Deserialize(new BinaryReader(new MemoryStream(serializable.data)));
					value = created;
					break;
				case ObjectReference reference:
					_loadedById.TryGetValue(reference.id, out value);
					break;
				case ObjectSaveData data:
					value = Create(ResolveType(data.typeName));
					if (data.fields.TryGetValue(ObjectIdField, out object id))
					{
						_loadedById[(long) id] = value;
					}

					LoadFields(value, data.fields);
					_loaded.Add(value);
					break;
				case object[] items when type != typeof(object[]):
					value = LoadCollection(items, type);
					break;
			}

			return value != null && type.IsInstanceOfType(value) ? value : null;
		}

		private object LoadCollection(object[] items, Type type)
		{
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++)
				{
					array.SetValue(LoadValue(items[i], type.GetElementType()), i);
				}

				return array;
			}

			Type generic = GenericCollection(type);
			if (generic == null)
			{
				return items;
			}

			Type[] arguments = generic.GetGenericArguments();
			Type concrete = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(arguments) : type;
			object collection = Activator.CreateInstance(concrete);
			if (collection is IDictionary dictionary)
			{
				for (int i = 0; i + 1 < items.Length; i += 2)
				{
					object key = LoadValue(items[i], arguments[0]);
					if (key != null)
					{
						dictionary[key] = LoadValue(items[i + 1], arguments[1]);
					}
				}

				return dictionary;
			}

			MethodInfo add = concrete.GetMethod("Add", arguments) ?? concrete.GetMethod("Enqueue", arguments);
			foreach (object item in items)
			{
				add.Invoke(collection, new[] { LoadValue(item, arguments[0]) });
			}

			return collection;
		}

		/// <summary>
		/// The fields saved of a type: its [SavegameSerialized] ones; a plain object without them
		/// (not an engine object) is saved by the fields the engine serializes.
		/// </summary>
		private static List<FieldInfo> GetSavedFields(Type type)
		{
			if (!SavedFields.TryGetValue(type, out List<FieldInfo> fields))
			{
				List<FieldInfo> all = AllFields(type);
				fields = all.FindAll(f => f.IsDefined(typeof(SavegameSerializedAttribute), true));
				if (fields.Count == 0 && !typeof(UnityEngine.Object).IsAssignableFrom(type))
				{
					fields = all.FindAll(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly);
				}

				SavedFields[type] = fields;
			}

			return fields;
		}

		private static List<FieldInfo> AllFields(Type type)
		{
			var fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			}

			return fields;
		}

		/// <summary>
		/// A value that the binary serializer stores as it is: numbers, text, enums and serializable
		/// structures and collections of only those.
		/// </summary>
		private static bool IsPlain(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid) || type == typeof(DateTime))
			{
				return true;
			}

			if (PlainTypes.TryGetValue(type, out bool plain))
			{
				return plain;
			}

			PlainTypes[type] = false;
			if (type.IsArray)
			{
				plain = IsPlain(type.GetElementType());
			}
			else if (type.IsGenericType && Collections.Contains(type.GetGenericTypeDefinition()))
			{
				plain = type.GetGenericArguments().All(IsPlain);
			}
			else
			{
				plain = type.IsSerializable && !type.IsInterface && !type.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(type)
					&& !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
					&& AllFields(type).All(field => IsPlain(field.FieldType));
			}

			PlainTypes[type] = plain;
			return plain;
		}

		private static bool IsCollection(Type type)
		{
			return type.IsArray || GenericCollection(type) != null;
		}

		/// <summary>
		/// The collection type of Collections that the type is or derives from (as a storage's
		/// dictionary of products does), or null.
		/// </summary>
		private static Type GenericCollection(Type type)
		{
			for (; type != null; type = type.BaseType)
			{
				if (type.IsGenericType && Collections.Contains(type.GetGenericTypeDefinition()))
				{
					return type;
				}
			}

			return null;
		}

		private static string TypeName(Type type)
		{
			return type.FullName + ", " + type.Assembly.GetName().Name;
		}

		private static Type ResolveType(string typeName)
		{
			Type type = Type.GetType(typeName) ?? typeof(SavegameManager).Assembly.GetType(typeName);
			if (type == null)
			{
				throw new TypeLoadException("The savegame holds an unknown type " + typeName + ".");
			}

			return type;
		}

		private static object Create(Type type)
		{
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return constructor != null ? constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
		}

		/// <summary>Calls the object's parameterless method of that name, if it has one.</summary>
		private static void Call(object obj, string method)
		{
			obj.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(obj, null);
		}
	}
}
