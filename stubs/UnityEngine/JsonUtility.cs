// Stands in for the Unity engine's JsonUtility: JSON of an object's serialized fields, through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		/// <summary>Takes the fields the engine serializes (public or [SerializeField]) and no properties.</summary>
		private sealed class FieldsOnly : DefaultContractResolver
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				List<JsonProperty> properties = new List<JsonProperty>();
				foreach (FieldInfo field in SerializedFields.Of(type, false))
				{
					JsonProperty property = CreateProperty(field, memberSerialization);
					property.Readable = true;
					property.Writable = true;
					properties.Add(property);
				}
				return properties;
			}
		}

		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsOnly(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};

		/// <summary>JSON of the object's serialized fields; a value that is no object (a number, a string) gives "{}".</summary>
		public static string ToJson(object obj)
		{
			if (obj == null)
				return string.Empty;
			if (!IsObjectType(obj.GetType()))
				return "{}";
			return JsonConvert.SerializeObject(obj, settings);
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		/// <summary>A new object of the type from JSON; like the engine, refuses types that are no plain object and engine objects.</summary>
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			if (!IsObjectType(type))
				throw new ArgumentException("JSON must represent an object type.");
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			return JsonConvert.DeserializeObject(json, type, settings);
		}

		/// <summary>Fills the object's serialized fields from JSON; a field that refers to an asset holds "@path" (see Resources).</summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonAssets.Overwrite(Newtonsoft.Json.Linq.JObject.Parse(json), objectToOverwrite);
		}

		private static bool IsObjectType(Type type)
		{
			return !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray);
		}
	}
}
