// Stands in for the Unity engine's serialization rules: which fields of an object the engine saves and copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private const int MaxDepth = 10;

		private static readonly Assembly engine = typeof(Object).Assembly;
		private static readonly Dictionary<(Type, bool), List<FieldInfo>> cache = new Dictionary<(Type, bool), List<FieldInfo>>();

		/// <summary>
		/// The fields the engine serializes: public or [SerializeField], not [NonSerialized], of a serializable type.
		/// With <paramref name="wholeEngineState"/>, fields declared by the engine's own types count whole (their state lives in private fields).
		/// </summary>
		internal static List<FieldInfo> Of(Type type, bool wholeEngineState)
		{
			if (cache.TryGetValue((type, wholeEngineState), out List<FieldInfo> fields))
				return fields;
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCoreType(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (wholeEngineState && t.Assembly == engine)
					{
						if (IsSerializable(f.FieldType) || f.FieldType.Assembly == engine)
							fields.Add(f);
						continue;
					}
					bool byReference = f.IsDefined(typeof(SerializeReference), true);
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || byReference || f.IsDefined(typeof(SerializeField), true)))
						continue;
					if (byReference || IsSerializable(f.FieldType))
						fields.Add(f);
				}
			}
			cache[(type, wholeEngineState)] = fields;
			return fields;
		}

		/// <summary>The engine's own base types whose state the engine keeps itself.</summary>
		private static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer)
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsElement(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.Assembly == typeof(object).Assembly)
				return false;
			return t.IsSerializable || t.Assembly == engine;
		}

		private static bool IsElement(Type t)
		{
			return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);
		}

		/// <summary>Copies the serialized fields of <paramref name="from"/> onto <paramref name="to"/>, pointing references found in <paramref name="map"/> at their copies.</summary>
		internal static void CopyFields(object from, object to, IDictionary<Object, Object> map, bool wholeEngineState)
		{
			foreach (FieldInfo f in Of(from.GetType(), wholeEngineState))
				f.SetValue(to, Copy(f.GetValue(from), map, wholeEngineState, 0));
		}

		private static object Copy(object value, IDictionary<Object, Object> map, bool wholeEngineState, int depth)
		{
			if (value == null)
				return null;
			if (value is Object obj)
				return map != null && map.TryGetValue(obj, out Object copy) ? copy : obj;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string)
				return value;
			if (depth >= MaxDepth)
				return null;
			if (value is Array array)
			{
				Array result = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					result.SetValue(Copy(array.GetValue(i), map, wholeEngineState, depth + 1), i);
				return result;
			}
			if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList result = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
					result.Add(Copy(item, map, wholeEngineState, depth + 1));
				return result;
			}
			if (type.IsValueType && type.Assembly == engine)
				return value;
			// Each occurrence gets its own new instance of the value's runtime type. So two
			// [SerializeReference] fields sharing one object end up holding two separate copies,
			// where Unity keeps them shared. A derived object in a plain field also keeps its
			// derived type, where Unity copies it as the field's declared type.
			object instance = type.IsValueType ? Activator.CreateInstance(type) : CreateInstance(type);
			foreach (FieldInfo f in Of(type, wholeEngineState))
				f.SetValue(instance, Copy(f.GetValue(value), map, wholeEngineState, depth + 1));
			return instance;
		}

		/// <summary>What the engine gives the serialized fields it finds null on an object it makes: an empty string, array or list, or a serializable class filled so.</summary>
		internal static void FillNulls(object target, int depth = 0)
		{
			foreach (FieldInfo f in Of(target.GetType(), false))
			{
				// A [SerializeReference] field found null is filled here as well, when its
				// declared type is concrete and has a parameterless constructor, while Unity
				// leaves such fields null.
				if (f.GetValue(target) == null)
					f.SetValue(target, Empty(f.FieldType, depth));
			}
		}

		private static object Empty(Type type, int depth)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || depth >= MaxDepth || type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return null;
			object value = Activator.CreateInstance(type, true);
			FillNulls(value, depth + 1);
			return value;
		}

		private static object CreateInstance(Type type)
		{
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return constructor != null ? constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
		}
	}
}
