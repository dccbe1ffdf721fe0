using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Loads the dlls of mods, beside the mod loader.
	/// </summary>
	public class CodeLoader : MonoBehaviour
	{
		/// <summary>
		/// Loads the dll and adds its Mod types that can be created (not abstract) to modTypes.
		/// </summary>
		public void LoadDLL(string path, List<Type> modTypes)
		{
			foreach (Type type in Assembly.LoadFrom(path).GetTypes())
			{
				if (!type.IsAbstract && typeof(Mod).IsAssignableFrom(type))
				{
					modTypes.Add(type);
				}
			}
		}
	}
}
