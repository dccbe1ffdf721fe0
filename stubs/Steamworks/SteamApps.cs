// Stands in for Steamworks.NET's SteamApps: DLC ownership, which answers "not owned" unless a test set it.
namespace Steamworks
{
	public static class SteamApps
	{
		public static bool BIsDlcInstalled(AppId_t appID)
		{
			return LocalSteam.IsDlcOwned(appID);
		}
	}
}
