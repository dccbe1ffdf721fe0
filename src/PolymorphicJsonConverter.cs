/*
 * Round-trips objects through Json.NET together with their runtime type. WriteJson wraps each
 * object, or each array element, in a type/value pair. ReadJson resolves the type name across all
 * loaded assemblies, checks that it fits the declared type and deserializes the value. Arrays are
 * rebuilt with the declared element type, and null stays null both for whole values and for single
 * elements.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelnoTor
{
	/// <summary>
	/// Writes values declared as an interface or base type (or arrays of them) together with their
	/// concrete type, as { "type": full type name, "value": the object }, and reads them back.
	/// </summary>
	public class PolymorphicJsonConverter : JsonConverter
	{
		private const string TYPE_KEY = "type";
		private const string VALUE_KEY = "value";

		public override bool CanConvert(Type objectType)
		{
			// Accepts any type, so which values pass through here depends on where the converter
			// is registered.
			return true;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is Array array)
			{
				writer.WriteStartArray();
				foreach (object element in array)
				{
					WriteElement(writer, element, serializer);
				}
				writer.WriteEndArray();
				return;
			}
			WriteElement(writer, value, serializer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JToken token = JToken.Load(reader);
			if (token.Type == JTokenType.Null)
			{
				return null;
			}
			if (objectType.IsArray)
			{
				Type elementType = objectType.GetElementType();
				List<object> elements = new List<object>();
				foreach (JToken elementToken in (JArray)token)
				{
					elements.Add(ReadElement(elementToken, elementType, serializer));
				}
				// The result is an array of the declared element type rather than object[], so it
				// can be assigned to the member being read.
				Array result = Array.CreateInstance(elementType, elements.Count);
				for (int i = 0; i < elements.Count; i++)
				{
					result.SetValue(elements[i], i);
				}
				return result;
			}
			return ReadElement(token, objectType, serializer);
		}

		private static void WriteElement(JsonWriter writer, object element, JsonSerializer serializer)
		{
			if (element == null)
			{
				writer.WriteNull();
				return;
			}
			writer.WriteStartObject();
			writer.WritePropertyName(TYPE_KEY);
			// Only FullName is written, without the assembly, which is why FindType searches every
			// loaded assembly.
			writer.WriteValue(element.GetType().FullName);
			writer.WritePropertyName(VALUE_KEY);
			serializer.Serialize(writer, element);
			writer.WriteEndObject();
		}

		private static object ReadElement(JToken token, Type declaredType, JsonSerializer serializer)
		{
			if (token.Type == JTokenType.Null)
			{
				return null;
			}
			string typeName = (string)token[TYPE_KEY];
			Type type = FindType(typeName);
			// Rejects names that cannot be resolved, and types not assignable to the declared one,
			// such as a stored type that no longer implements the interface.
			if (type == null || !declaredType.IsAssignableFrom(type))
			{
				throw new JsonSerializationException($"Unknown type '{typeName}' for {declaredType.Name}.");
			}
			JToken value = token[VALUE_KEY];
			// A missing or null value yields a default-constructed instance, which needs a public
			// parameterless constructor.
			return value == null || value.Type == JTokenType.Null ? Activator.CreateInstance(type) : value.ToObject(type, serializer);
		}

		private static Type FindType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// The first assembly that knows the name wins, in the order GetAssemblies returns
				// them.
				Type type = assembly.GetType(typeName);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}
	}
}
