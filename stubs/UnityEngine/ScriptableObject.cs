// Stands in for the Unity engine's ScriptableObject: data assets created in code.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		/// <summary>Creates the object with its serialized fields, then runs its Awake and OnEnable as the engine does.</summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject obj = (ScriptableObject)Activator.CreateInstance(type, true);
			SerializedFields.FillNulls(obj);
			EngineLoop.ScriptableObjectCreated(obj);
			return obj;
		}
	}
}
