// Stands in for Steamworks.NET's SteamUtils: facts about the running app.
namespace Steamworks
{
	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			return LocalSteam.appId;
		}
	}
}
