/*
 * English defaults for map-loading progress steps and for messages about failed build, connect,
 * afford, permit and terraform actions. They are kept as public strings on one manager instance.
 */
namespace BelnoTor
{
	/// <summary>
	/// Texts of the running game: loading steps and the reasons an action is refused.
	/// </summary>
	[LocalizedType]
	public class LocalizedTextTable : ManagerBehaviour<LocalizedTextTable>
	{
		public string mapCleanUp = "Cleaning up the map";
		public string placingResources = "Placing resources";
		/// <summary>
		/// The placeholders appear as {0}, {2}, {1}, so format arguments go by index, not by the
		/// order they appear in the text.
		/// </summary>
		public string placingPath = "Placing {0} tiles of {2} for {1}";
		public string terraformingBlocked = "Terraforming is blocked here";
		public string missingPermit = "You need a permit for this region";
		public string cannotConnectError = "Cannot connect {0} and {1}";
		public string cannotAfford = "You cannot afford this";
		public string overpassBlockedError = "The overpass is blocked";
		public string logisticalPermitRequiredError = "A logistics permit is required";
		public string invalidPlacement = "Invalid placement";
		public string cannotTerraform = "Cannot terraform here";
		public string cannotBuildHereError = "Cannot build here";
	}
}
