// Stands in for the Unity engine's SceneManager: scene loads are recorded for the host, which builds scenes itself.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Scene names the game asked to load, oldest first.</summary>
		public static readonly List<string> loadRequests = new List<string>();

		public static void LoadScene(string sceneName)
		{
			loadRequests.Add(sceneName);
			Debug.Log("Load scene: " + sceneName);
		}

		internal static void Clear()
		{
			loadRequests.Clear();
		}
	}
}
