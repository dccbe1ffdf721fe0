using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// A connectivity network can connect with connectivity waypoints in each direction.
	/// Specify a waypoint set for each network that you want to use it with.
	/// </summary>
	[ContentCreationModel(entityType = typeof(ConnectivityWaypointSet))]
	public class CCConnectivityWaypointSetModel : CCGameObjectEntityModel<ConnectivityWaypointSet>
	{
		public ConnectivityWaypointSet.WaypointSet[] pointSets;

		/// <summary>
		/// The waypoint sets are deserialized directly into the game's own type and assigned
		/// without conversion.
		/// </summary>
		public override void LoadData()
		{
			obj.pointSets = pointSets;
		}
	}
}
