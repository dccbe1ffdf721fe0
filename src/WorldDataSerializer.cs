using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelnoTor
{
	/// <summary>
	/// Writes WorldData to a file as JSON: its type, then its fields by name, with game data
	/// objects (prefabs, products, settlement types) written by name.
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
				return reader.Value is string name ? GameData.instance.GetAsset<UnityEngine.Object>(name) : null;
			}
		}

		public static void Serialize(string path, WorldData worldData)
		{
			JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new GameDataNameConverter() } });
			JObject json = new JObject();
			json["type"] = typeof(WorldData).FullName;
			json["name"] = worldData.name;
			foreach (FieldInfo field in typeof(WorldData).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object value = field.GetValue(worldData);
				json[field.Name] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
			}
			File.WriteAllText(path, json.ToString(Formatting.Indented));
		}
	}
}
