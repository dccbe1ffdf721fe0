// Stands in for Steamworks.NET's SteamManager script: starts the Steam API for the scene and pumps its callbacks.
using UnityEngine;

namespace Steamworks
{
	public class SteamManager : MonoBehaviour
	{
		private static SteamManager instance;

		private bool initialized;

		/// <summary>True while a SteamManager in the scene has started the Steam API.</summary>
		public static bool Initialized => instance != null && instance.initialized;

		protected virtual void Awake()
		{
			if (instance != null)
			{
				Destroy(this);
				return;
			}
			instance = this;
			initialized = SteamAPI.Init();
			if (!initialized)
				Debug.LogError("[Steamworks] SteamAPI.Init() failed.");
		}

		protected virtual void Update()
		{
			if (initialized)
				SteamAPI.RunCallbacks();
		}

		protected virtual void OnDestroy()
		{
			if (instance != this)
				return;
			instance = null;
			if (initialized)
				SteamAPI.Shutdown();
		}
	}
}
