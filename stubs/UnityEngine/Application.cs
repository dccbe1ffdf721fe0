// Stands in for the Unity engine's Application: folders, run state, and the requests the game makes of the player.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>Folder for PlayerPrefs and persistentDataPath; defaults to a BelnoTor folder in the user's local data.</summary>
		public const string DataDirVariable = "BELNOTOR_DATA_DIR";

		/// <summary>The game's data folder (dataPath, Resources.Load, StreamingAssets); defaults to ./data.</summary>
		public const string GameDataVariable = "BELNOTOR_GAME_DATA";

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>URLs the game asked to open; nothing is opened.</summary>
		public static readonly List<string> openedUrls = new List<string>();

		/// <summary>Set once the game asked to quit; the host ends its run then.</summary>
		public static bool quitRequested { get; private set; }

		public static bool isPlaying => true;

		public static bool isEditor => false;

		public static string persistentDataPath => MakeFolder(FromVariable(DataDirVariable, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BelnoTor")));

		public static string dataPath => FromVariable(GameDataVariable, "data");

		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
			Debug.Log("Open URL: " + url);
		}

		public static void Quit()
		{
			quitRequested = true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		internal static void ResetState()
		{
			openedUrls.Clear();
			quitRequested = false;
			PlayerPrefs.Unload();
			Resources.Clear();
			SceneManagement.SceneManager.Clear();
		}

		private static string FromVariable(string variable, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(variable);
			return Path.GetFullPath(string.IsNullOrEmpty(value) ? fallback : value).Replace('\\', '/');
		}

		private static string MakeFolder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
