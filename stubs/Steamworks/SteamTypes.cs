// Stands in for Steamworks.NET's handle types, result codes and constants.
using System;

namespace Steamworks
{
	/// <summary>
	/// Steamworks.NET's AppId_t also has == and != operators and CompareTo; this stub has only
	/// Equals.
	/// </summary>
	[Serializable]
	public struct AppId_t : IEquatable<AppId_t>
	{
		public static readonly AppId_t Invalid = new AppId_t(0);

		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}

		public static explicit operator AppId_t(uint value) => new AppId_t(value);

		public static explicit operator uint(AppId_t that) => that.m_AppId;

		public bool Equals(AppId_t other) => m_AppId == other.m_AppId;

		public override bool Equals(object other) => other is AppId_t id && Equals(id);

		public override int GetHashCode() => m_AppId.GetHashCode();

		public override string ToString() => m_AppId.ToString();
	}

	/// <summary>
	/// Unlike Steamworks.NET, this stub's PublishedFileId_t has no Invalid value and no == or !=
	/// operators.
	/// </summary>
	[Serializable]
	public struct PublishedFileId_t : IEquatable<PublishedFileId_t>
	{
		public ulong m_PublishedFileId;

		public PublishedFileId_t(ulong value)
		{
			m_PublishedFileId = value;
		}

		public static explicit operator PublishedFileId_t(ulong value) => new PublishedFileId_t(value);

		public static explicit operator ulong(PublishedFileId_t that) => that.m_PublishedFileId;

		public bool Equals(PublishedFileId_t other) => m_PublishedFileId == other.m_PublishedFileId;

		public override bool Equals(object other) => other is PublishedFileId_t id && Equals(id);

		public override int GetHashCode() => m_PublishedFileId.GetHashCode();

		public override string ToString() => m_PublishedFileId.ToString();
	}

	/// <summary>A pending asynchronous call; its result arrives on SteamAPI.RunCallbacks.</summary>
	[Serializable]
	public struct SteamAPICall_t
	{
		public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value)
		{
			m_SteamAPICall = value;
		}

		public override string ToString() => m_SteamAPICall.ToString();
	}

	/// <summary>
	/// Steamworks.NET gives this handle and UGCQueryHandle_t an Invalid value and comparison
	/// operators; this stub gives neither.
	/// </summary>
	[Serializable]
	public struct UGCUpdateHandle_t
	{
		public ulong m_UGCUpdateHandle;

		public UGCUpdateHandle_t(ulong value)
		{
			m_UGCUpdateHandle = value;
		}

		public override string ToString() => m_UGCUpdateHandle.ToString();
	}

	[Serializable]
	public struct UGCQueryHandle_t
	{
		public ulong m_UGCQueryHandle;

		public UGCQueryHandle_t(ulong value)
		{
			m_UGCQueryHandle = value;
		}

		public override string ToString() => m_UGCQueryHandle.ToString();
	}

	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultInvalidParam = 8,
		k_EResultFileNotFound = 9,
		k_EResultIOFailure = 38,
		k_EResultFileTooBig = 104
	}

	public enum EWorkshopFileType
	{
		k_EWorkshopFileTypeCommunity = 0,
		k_EWorkshopFileTypeMicrotransaction = 1
	}

	public enum ERemoteStoragePublishedFileVisibility
	{
		k_ERemoteStoragePublishedFileVisibilityPublic = 0,
		k_ERemoteStoragePublishedFileVisibilityFriendsOnly = 1,
		k_ERemoteStoragePublishedFileVisibilityPrivate = 2,
		k_ERemoteStoragePublishedFileVisibilityUnlisted = 3
	}

	public enum EItemUpdateStatus
	{
		k_EItemUpdateStatusInvalid = 0,
		k_EItemUpdateStatusPreparingConfig = 1,
		k_EItemUpdateStatusPreparingContent = 2,
		k_EItemUpdateStatusUploadingContent = 3,
		k_EItemUpdateStatusUploadingPreviewFile = 4,
		k_EItemUpdateStatusCommittingChanges = 5
	}

	public static class Constants
	{
		public const int k_cchDeveloperMetadataMax = 5000;
	}
}
