// Stands in for the Steam client itself: where the local workshop lives, the app id, and DLC ownership.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	/// <summary>
	/// Settings of the local Steam client. The workshop is a folder: one sub-folder per item, named by its id,
	/// holding the item's content, with the item's details beside it in "id.json". Every item in the folder
	/// counts as subscribed and installed. No DLC is owned unless a test's own call says so.
	/// </summary>
	public static class LocalSteam
	{
		/// <summary>Environment variable naming the workshop folder; by default it is "workshop" in persistentDataPath.</summary>
		public const string WorkshopFolderVariable = "BELNOTOR_WORKSHOP_DIR";

		private static readonly HashSet<uint> ownedDlcs = new HashSet<uint>();
		private static string workshopFolderOverride;

		/// <summary>The workshop folder: the value set here, else the variable's, else the default.</summary>
		public static string workshopFolder
		{
			get
			{
				if (!string.IsNullOrEmpty(workshopFolderOverride))
					return workshopFolderOverride;
				string fromVariable = Environment.GetEnvironmentVariable(WorkshopFolderVariable);
				if (!string.IsNullOrEmpty(fromVariable))
					return Path.GetFullPath(fromVariable);
				return Path.Combine(UnityEngine.Application.persistentDataPath, "workshop");
			}
			set { workshopFolderOverride = value; }
		}

		/// <summary>The running app's id, read from steam_appid.txt in the working folder as the Steam client does; 0 without one.</summary>
		public static AppId_t appId
		{
			get
			{
				string file = Path.Combine(Directory.GetCurrentDirectory(), "steam_appid.txt");
				if (File.Exists(file) && uint.TryParse(File.ReadAllText(file).Trim(), out uint id))
					return new AppId_t(id);
				return AppId_t.Invalid;
			}
		}

		/// <summary>For tests only: makes the DLC count as owned and installed (or not).</summary>
		public static void SetDlcOwned(AppId_t dlc, bool owned)
		{
			lock (ownedDlcs)
			{
				if (owned)
					ownedDlcs.Add(dlc.m_AppId);
				else
					ownedDlcs.Remove(dlc.m_AppId);
			}
		}

		internal static bool IsDlcOwned(AppId_t dlc)
		{
			lock (ownedDlcs)
				return ownedDlcs.Contains(dlc.m_AppId);
		}

		internal static string EnsureWorkshopFolder()
		{
			string folder = workshopFolder;
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
