using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelnoTor
{
	/// <summary>
	/// Type and attribute look-ups, remembered so repeated look-ups stay cheap.
	/// </summary>
	public static class ReflectionHelper
	{
		private static readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();
		private static readonly Dictionary<KeyValuePair<MemberInfo, Type>, Attribute> _attributes = new Dictionary<KeyValuePair<MemberInfo, Type>, Attribute>();

		/// <summary>
		/// The type with the given full name from any loaded assembly, or null.
		/// </summary>
		public static Type GetTypeFast(string fullName)
		{
			Type type;
			lock (_typesByName)
			{
				if (_typesByName.TryGetValue(fullName, out type))
				{
					return type;
				}
			}

			type = Type.GetType(fullName);
			if (type == null)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = assembly.GetType(fullName);
					if (type != null)
					{
						break;
					}
				}
			}

			lock (_typesByName)
			{
				_typesByName[fullName] = type;
			}
			return type;
		}

		/// <summary>
		/// The member's attribute of the given type, or null.
		/// </summary>
		public static Attribute GetAttribute(MemberInfo member, Type attributeType, bool inherit)
		{
			var key = new KeyValuePair<MemberInfo, Type>(member, attributeType);
			Attribute attribute;
			lock (_attributes)
			{
				if (_attributes.TryGetValue(key, out attribute))
				{
					return attribute;
				}
			}

			attribute = Attribute.GetCustomAttribute(member, attributeType, inherit);
			lock (_attributes)
			{
				_attributes[key] = attribute;
			}
			return attribute;
		}
	}
}
