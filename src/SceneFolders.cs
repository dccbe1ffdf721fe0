using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Named scene objects that group created objects, e.g. all buildings; made on first use.
	/// </summary>
	public static class SceneFolders
	{
		private static readonly Dictionary<string, Transform> _folders = new Dictionary<string, Transform>();

		public static Transform GetFolder(string name, Transform parent = null)
		{
			Transform folder;
			if (SceneFolders._folders.TryGetValue(name, out folder) && folder != null)
			{
				return folder;
			}
			GameObject found = GameObject.Find(name);
			folder = (found != null) ? found.transform : new GameObject(name).transform;
			if (parent != null)
			{
				folder.SetParent(parent, false);
			}
			SceneFolders._folders[name] = folder;
			return folder;
		}
	}
}
