/*
 * Saves a WorldData ScriptableObject as indented JSON holding its type name, its name and one
 * entry per public instance field. Loading reads such a file into a fresh instance by setting
 * those fields back. Unity object references in field values are written by name through
 * GameDataNameConverter and resolved on load against GameData assets of the expected type.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelnoTor
{
	/// <summary>
	/// Writes WorldData to a file as JSON and reads it back: its type, then its fields by name,
	/// with game data objects (prefabs, products, settlement types) written by name.
	/// </summary>
	public static class WorldDataSerializer
	{
		private class GameDataNameConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				UnityEngine.Object asset = (UnityEngine.Object)value;
				// Unity's bool check also counts destroyed objects as null, so they are written as
				// null.
				if (asset)
				{
					writer.WriteValue(asset.name);
				}
				else
				{
					writer.WriteNull();
				}
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				// A name with no match, or a non-string token, reads as null; when two assets
				// share one name, the first wins.
				return reader.Value is string name ? GameData.instance.GetAssetsRO(objectType).FirstOrDefault(asset => asset.name == name) : null;
			}
		}

		private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new GameDataNameConverter() } });

		private static FieldInfo[] fields => typeof(WorldData).GetFields(BindingFlags.Instance | BindingFlags.Public);

		public static void Serialize(string path, WorldData worldData)
		{
			JObject json = new JObject();
			json["type"] = typeof(WorldData).FullName;
			json["name"] = worldData.name;
			foreach (FieldInfo field in fields)
			{
				object value = field.GetValue(worldData);
				json[field.Name] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
			}
			File.WriteAllText(path, json.ToString(Formatting.Indented));
		}

		public static WorldData Deserialize(string path)
		{
			JObject json = JObject.Parse(File.ReadAllText(path));
			WorldData worldData = UnityEngine.ScriptableObject.CreateInstance<WorldData>();
			worldData.name = (string)json["name"];
			foreach (FieldInfo field in fields)
			{
				// A field missing from the file is set from null: reference fields become null and
				// value-type fields take their default.
				field.SetValue(worldData, json[field.Name]?.ToObject(field.FieldType, serializer));
			}
			return worldData;
		}
	}
}
