// Stands in for Steamworks.NET's SteamUGC: the workshop, kept in the local folder that LocalSteam names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Steamworks
{
	/// <summary>
	/// CreateItem takes the next free id and makes the item's folder; SubmitItemUpdate copies the content folder
	/// into it and stores the details (title, description, visibility, tags, preview). Subscribed items are the
	/// items in the folder. Asynchronous calls finish at once; their results arrive on SteamAPI.RunCallbacks.
	/// </summary>
	public static class SteamUGC
	{
		/// <summary>Largest preview image the workshop takes.</summary>
		public const long MaxPreviewBytes = 1024 * 1024;

		private class ItemDetails
		{
			public uint appId;
			public string title = string.Empty;
			public string description = string.Empty;
			public ERemoteStoragePublishedFileVisibility visibility = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
			public List<string> tags = new List<string>();
			public string previewFile;
		}

		private class Update
		{
			public PublishedFileId_t item;
			public string title;
			public string description;
			public ERemoteStoragePublishedFileVisibility? visibility;
			public List<string> tags;
			public string contentFolder;
			public string previewFile;
			public bool submitted;
			public ulong bytesTotal;
		}

		private static readonly object gate = new object();
		private static readonly Dictionary<ulong, Update> updates = new Dictionary<ulong, Update>();
		private static readonly Dictionary<ulong, PublishedFileId_t[]> queries = new Dictionary<ulong, PublishedFileId_t[]>();
		private static ulong lastHandle;

		/// <summary>
		/// eFileType is ignored here. Ids come from the highest numbered item folder plus one
		/// rather than from Steam, so an id freed by deleting the top folder is handed out again.
		/// </summary>
		public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
		{
			CreateItemResult_t result = new CreateItemResult_t();
			try
			{
				lock (gate)
				{
					LocalSteam.EnsureWorkshopFolder();
					ulong id = InstalledItems().Select(i => i.m_PublishedFileId).DefaultIfEmpty(0UL).Max() + 1;
					Directory.CreateDirectory(ItemFolder(id));
					WriteDetails(id, new ItemDetails { appId = nConsumerAppId.m_AppId });
					result.m_nPublishedFileId = new PublishedFileId_t(id);
					result.m_eResult = EResult.k_EResultOK;
				}
			}
			catch (IOException)
			{
				result.m_eResult = EResult.k_EResultIOFailure;
			}
			catch (UnauthorizedAccessException)
			{
				result.m_eResult = EResult.k_EResultIOFailure;
			}
			return SteamAPI.Finish(result);
		}

		/// <summary>
		/// nConsumerAppId is ignored here, unlike Steam, which ties the update to that app.
		/// </summary>
		public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
		{
			lock (gate)
			{
				UGCUpdateHandle_t handle = new UGCUpdateHandle_t(++lastHandle);
				updates[handle.m_UGCUpdateHandle] = new Update { item = nPublishedFileID };
				return handle;
			}
		}

		public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
		{
			return Change(handle, u => u.title = pchTitle ?? string.Empty);
		}

		public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
		{
			return Change(handle, u => u.description = pchDescription ?? string.Empty);
		}

		public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility)
		{
			return Change(handle, u => u.visibility = eVisibility);
		}

		public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags)
		{
			return Change(updateHandle, u => u.tags = new List<string>(pTags ?? new string[0]));
		}

		/// <summary>The folder whose files become the item's content on submit.</summary>
		public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
		{
			return Change(handle, u => u.contentFolder = pszContentFolder);
		}

		public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
		{
			return Change(handle, u => u.previewFile = pszPreviewFile);
		}

		/// <summary>
		/// pchChangeNote is ignored, whereas Steam stores it as the item's change note.
		/// </summary>
		public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
		{
			SubmitItemUpdateResult_t result = new SubmitItemUpdateResult_t();
			lock (gate)
			{
				if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out Update update) || update.submitted)
				{
					result.m_eResult = EResult.k_EResultInvalidParam;
				}
				else
				{
					result.m_nPublishedFileId = update.item;
					result.m_eResult = Commit(update);
					update.submitted = true;
				}
			}
			return SteamAPI.Finish(result);
		}

		/// <summary>Progress of an update: preparing until submitted, then all its bytes done.</summary>
		public static EItemUpdateStatus GetItemUpdateProgress(UGCUpdateHandle_t handle, out ulong punBytesProcessed, out ulong punBytesTotal)
		{
			lock (gate)
			{
				punBytesProcessed = 0;
				punBytesTotal = 0;
				if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out Update update))
					return EItemUpdateStatus.k_EItemUpdateStatusInvalid;
				if (!update.submitted)
					return EItemUpdateStatus.k_EItemUpdateStatusPreparingConfig;
				punBytesProcessed = update.bytesTotal;
				punBytesTotal = update.bytesTotal;
				return EItemUpdateStatus.k_EItemUpdateStatusCommittingChanges;
			}
		}

		/// <summary>
		/// Counts every numbered item folder whatever app id its details name, whereas Steam counts
		/// only the current user's subscriptions for the running app.
		/// </summary>
		public static uint GetNumSubscribedItems()
		{
			lock (gate)
				return (uint)InstalledItems().Count;
		}

		/// <summary>Fills the array with subscribed item ids, at most cMaxEntries; returns how many it filled.</summary>
		public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
		{
			lock (gate)
			{
				List<PublishedFileId_t> items = InstalledItems();
				uint count = (uint)Math.Min(Math.Min(items.Count, pvecPublishedFileID.Length), cMaxEntries);
				for (int i = 0; i < count; i++)
					pvecPublishedFileID[i] = items[i];
				return count;
			}
		}

		/// <summary>Where an installed item's content is, its size and last change (Unix seconds).</summary>
		public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
		{
			punSizeOnDisk = 0;
			pchFolder = string.Empty;
			punTimeStamp = 0;
			lock (gate)
			{
				string folder = ItemFolder(nPublishedFileID.m_PublishedFileId);
				if (!Directory.Exists(folder))
					return false;
				FileInfo[] files = new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories);
				punSizeOnDisk = (ulong)files.Sum(f => f.Length);
				DateTime changed = files.Select(f => f.LastWriteTimeUtc).DefaultIfEmpty(Directory.GetLastWriteTimeUtc(folder)).Max();
				punTimeStamp = (uint)Math.Max(0, (changed - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
				// The path is cut to the caller's buffer, which holds cchFolderSize - 1 characters.
				pchFolder = cchFolderSize > 0 && folder.Length >= cchFolderSize ? folder.Substring(0, (int)cchFolderSize - 1) : folder;
				return true;
			}
		}

		public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
		{
			lock (gate)
			{
				UGCQueryHandle_t handle = new UGCQueryHandle_t(++lastHandle);
				queries[handle.m_UGCQueryHandle] = pvecPublishedFileID.Take((int)Math.Min(unNumPublishedFileIDs, (uint)pvecPublishedFileID.Length)).ToArray();
				return handle;
			}
		}

		public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
		{
			SteamUGCQueryCompleted_t result = new SteamUGCQueryCompleted_t { m_handle = handle };
			lock (gate)
			{
				if (queries.TryGetValue(handle.m_UGCQueryHandle, out PublishedFileId_t[] ids))
				{
					result.m_eResult = EResult.k_EResultOK;
					result.m_unNumResultsReturned = (uint)ids.Length;
					result.m_unTotalMatchingResults = (uint)ids.Length;
				}
				else
				{
					result.m_eResult = EResult.k_EResultInvalidParam;
				}
			}
			return SteamAPI.Finish(result);
		}

		/// <summary>Details of the index-th item asked for; an item not in the workshop answers FileNotFound.</summary>
		public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
		{
			// Only the id, result, app id, title, description, visibility and tags are set. Steam
			// also fills the owner, times, file sizes, votes and preview handle, which stay at
			// their defaults in this stub.
			pDetails = new SteamUGCDetails_t();
			lock (gate)
			{
				if (!queries.TryGetValue(handle.m_UGCQueryHandle, out PublishedFileId_t[] ids) || index >= ids.Length)
					return false;
				PublishedFileId_t id = ids[index];
				pDetails.m_nPublishedFileId = id;
				if (!Directory.Exists(ItemFolder(id.m_PublishedFileId)))
				{
					pDetails.m_eResult = EResult.k_EResultFileNotFound;
					return true;
				}
				ItemDetails details = ReadDetails(id.m_PublishedFileId);
				pDetails.m_eResult = EResult.k_EResultOK;
				pDetails.m_nConsumerAppID = new AppId_t(details.appId);
				pDetails.m_rgchTitle = details.title;
				pDetails.m_rgchDescription = details.description;
				pDetails.m_eVisibility = details.visibility;
				pDetails.m_rgchTags = string.Join(",", details.tags);
				return true;
			}
		}

		public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle)
		{
			lock (gate)
				return queries.Remove(handle.m_UGCQueryHandle);
		}

		private static bool Change(UGCUpdateHandle_t handle, Action<Update> change)
		{
			lock (gate)
			{
				if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out Update update) || update.submitted)
					return false;
				change(update);
				return true;
			}
		}

		/// <summary>Writes a submitted update into the item's folder and details.</summary>
		private static EResult Commit(Update update)
		{
			ulong id = update.item.m_PublishedFileId;
			string itemFolder = ItemFolder(id);
			if (!Directory.Exists(itemFolder))
				return EResult.k_EResultFileNotFound;
			if (update.contentFolder != null && !Directory.Exists(update.contentFolder))
				return EResult.k_EResultFileNotFound;
			if (update.previewFile != null)
			{
				if (!File.Exists(update.previewFile))
					return EResult.k_EResultFileNotFound;
				if (new FileInfo(update.previewFile).Length > MaxPreviewBytes)
					return EResult.k_EResultFileTooBig;
			}
			try
			{
				ItemDetails details = ReadDetails(id);
				if (update.contentFolder != null)
				{
					Directory.Delete(itemFolder, true);
					update.bytesTotal = CopyFolder(update.contentFolder, itemFolder);
				}
				if (update.previewFile != null)
				{
					string preview = Path.Combine(LocalSteam.workshopFolder, id + ".preview" + Path.GetExtension(update.previewFile));
					File.Copy(update.previewFile, preview, true);
					details.previewFile = Path.GetFileName(preview);
					update.bytesTotal += (ulong)new FileInfo(preview).Length;
				}
				details.title = update.title ?? details.title;
				details.description = update.description ?? details.description;
				details.visibility = update.visibility ?? details.visibility;
				details.tags = update.tags ?? details.tags;
				WriteDetails(id, details);
				return EResult.k_EResultOK;
			}
			catch (IOException)
			{
				return EResult.k_EResultIOFailure;
			}
			catch (UnauthorizedAccessException)
			{
				return EResult.k_EResultIOFailure;
			}
		}

		private static ulong CopyFolder(string from, string to)
		{
			ulong bytes = 0;
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				string target = Path.Combine(to, Path.GetFileName(file));
				File.Copy(file, target, true);
				bytes += (ulong)new FileInfo(target).Length;
			}
			foreach (string folder in Directory.GetDirectories(from))
				bytes += CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
			return bytes;
		}

		/// <summary>The ids of the items in the workshop folder, in order.</summary>
		private static List<PublishedFileId_t> InstalledItems()
		{
			List<PublishedFileId_t> items = new List<PublishedFileId_t>();
			string root = LocalSteam.workshopFolder;
			if (!Directory.Exists(root))
				return items;
			foreach (string folder in Directory.GetDirectories(root))
			{
				if (ulong.TryParse(Path.GetFileName(folder), out ulong id) && id > 0)
					items.Add(new PublishedFileId_t(id));
			}
			items.Sort((a, b) => a.m_PublishedFileId.CompareTo(b.m_PublishedFileId));
			return items;
		}

		private static string ItemFolder(ulong id)
		{
			return Path.Combine(LocalSteam.workshopFolder, id.ToString());
		}

		private static ItemDetails ReadDetails(ulong id)
		{
			string file = Path.Combine(LocalSteam.workshopFolder, id + ".json");
			return File.Exists(file) ? JsonConvert.DeserializeObject<ItemDetails>(File.ReadAllText(file)) ?? new ItemDetails() : new ItemDetails();
		}

		private static void WriteDetails(ulong id, ItemDetails details)
		{
			File.WriteAllText(Path.Combine(LocalSteam.workshopFolder, id + ".json"), JsonConvert.SerializeObject(details, Formatting.Indented));
		}
	}
}
