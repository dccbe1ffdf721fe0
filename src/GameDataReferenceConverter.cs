using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelnoTor
{
	/// <summary>
	/// Saves an asset of the game data as its SavegamePrefabIdentifier and finds it again on load.
	/// Any other engine object (an object of the scene) cannot be saved this way: it is written as
	/// null.
	/// </summary>
	public class GameDataReferenceConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var asset = (UnityEngine.Object) value;
			if (GameData.instance && GameData.instance.assets.Contains(asset))
			{
				JToken.FromObject(SavegamePrefabIdentifier.Create(asset)).WriteTo(writer);
			}
			else
			{
				writer.WriteNull();
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}

			return JToken.ReadFrom(reader).ToObject<SavegamePrefabIdentifier>().GetPrefab();
		}
	}
}
