using UnityEngine;

namespace BelnoTor.Host
{
	/// <summary>
	/// The game scene's network build modes beside the road mode of the building modes: overpasses
	/// and wormholes (bridges and tunnels through the terrain), switched off until an entry of the
	/// construction bar starts them.
	/// </summary>
	public static class NetworksUi
	{
		public static void Create()
		{
			var modes = new GameObject("NetworkBuildModes");
			modes.SetActive(false);
			modes.AddComponent<BuildModeOverPasses>().enabled = false;
			modes.AddComponent<BuildModeConnectivityWormholes>().enabled = false;
			modes.SetActive(true);
		}
	}
}
