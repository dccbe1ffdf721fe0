// Stands in for the Unity engine's message dispatch: finds script methods by name, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<(Type, string), MethodInfo> lifecycle = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>The parameterless method of that name on the type or its bases, public or not; null if none.</summary>
		internal static MethodInfo Lifecycle(Type type, string name)
		{
			if (!lifecycle.TryGetValue((type, name), out MethodInfo found))
			{
				found = Find(type, name, null, true);
				lifecycle[(type, name)] = found;
			}
			return found;
		}

		/// <summary>A method of that name taking no argument or one that accepts <paramref name="value"/>.</summary>
		internal static MethodInfo Find(Type type, string name, object value)
		{
			return Find(type, name, value, false);
		}

		private static MethodInfo Find(Type type, string name, object value, bool noArguments)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(Flags))
				{
					if (method.Name != name || method.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == 0)
						return method;
					if (!noArguments && parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
						return method;
				}
			}
			return null;
		}

		/// <summary>Calls the method; an exception it throws is logged and swallowed, as the engine does.</summary>
		internal static object Invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>Runs a lifecycle method of the object if it has one; returns its result.</summary>
		internal static object Call(Object target, string name)
		{
			MethodInfo method = Lifecycle(target.GetType(), name);
			return method == null ? null : Invoke(target, method, null);
		}
	}
}
