// Stands in for the Unity engine's SceneManager: a scene load asked for during a frame happens at the frame's end, where
// the open scene's objects are destroyed (but those kept with DontDestroyOnLoad) and the host builds the asked scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Scene names the game asked to load, oldest first.</summary>
		public static readonly List<string> loadRequests = new List<string>();

		/// <summary>Host side: builds the scene of the given name once the open one is unloaded.</summary>
		public static Action<string> sceneBuilder;

		private static readonly Queue<string> pending = new Queue<string>();

		public static void LoadScene(string sceneName)
		{
			loadRequests.Add(sceneName);
			pending.Enqueue(sceneName);
			Debug.Log("Load scene: " + sceneName);
		}

		internal static void LoadPending()
		{
			while (pending.Count > 0)
			{
				string sceneName = pending.Dequeue();
				EngineLoop.UnloadScene();
				sceneBuilder?.Invoke(sceneName);
			}
		}

		internal static void Clear()
		{
			loadRequests.Clear();
			pending.Clear();
		}
	}
}
