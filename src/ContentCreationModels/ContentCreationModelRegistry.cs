using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// Finds the content model of an entity type ([ContentCreationModel] with registerLookup) and
	/// of a component type ([ContentCreationComponentModel], else the T of a
	/// ContentCreationComponentModel&lt;T&gt;) among the loaded assemblies, mods' included.
	/// </summary>
	public static class ContentCreationModelRegistry
	{
		private static readonly Dictionary<Type, Type> _modelTypes = new Dictionary<Type, Type>();
		private static readonly Dictionary<Type, Type> _componentModelTypes = new Dictionary<Type, Type>();
		private static int _scannedAssemblies;

		/// <summary>
		/// Null when no model is registered for the entity type.
		/// </summary>
		public static Type GetModelTypeFor(Type entityType)
		{
			Scan();
			_modelTypes.TryGetValue(entityType, out Type modelType);
			return modelType;
		}

		/// <summary>
		/// Null when no model is registered for the component type.
		/// </summary>
		public static Type GetComponentModelTypeFor(Type componentType)
		{
			Scan();
			_componentModelTypes.TryGetValue(componentType, out Type modelType);
			return modelType;
		}

		/// <summary>
		/// Scans the assemblies loaded since the last scan (a mod's dll adds one).
		/// </summary>
		private static void Scan()
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			for (; _scannedAssemblies < assemblies.Length; _scannedAssemblies++)
			{
				foreach (Type type in GetTypes(assemblies[_scannedAssemblies]))
				{
					if (type == null || type.IsAbstract)
					{
						continue;
					}

					var model = (ContentCreationModelAttribute) Attribute.GetCustomAttribute(type, typeof(ContentCreationModelAttribute), false);
					if (model != null && model.registerLookup && model.entityType != null)
					{
						_modelTypes[model.entityType] = type;
					}

					Type componentType = GetComponentType(type);
					if (componentType != null)
					{
						_componentModelTypes[componentType] = type;
					}
				}
			}
		}

		private static Type GetComponentType(Type type)
		{
			var attribute = (ContentCreationComponentModelAttribute) Attribute.GetCustomAttribute(type, typeof(ContentCreationComponentModelAttribute), false);
			if (attribute != null && attribute.componentType != null)
			{
				return attribute.componentType;
			}

			for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
			{
				if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(ContentCreationComponentModel<>))
				{
					return baseType.GetGenericArguments()[0];
				}
			}

			return null;
		}

		private static Type[] GetTypes(Assembly assembly)
		{
			if (assembly.IsDynamic)
			{
				return new Type[0];
			}

			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types;
			}
		}
	}
}
