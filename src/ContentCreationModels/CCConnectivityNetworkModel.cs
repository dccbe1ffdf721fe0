/*
 * Turns a ConnectivityNetwork JSON entity into the network component plus three child GameObjects,
 * one per layer. LoadData copies the scalar settings and resolves the waypoint set by name. It
 * then builds each layer from its component array through ParseGameObject and keeps the
 * ConnectivityNetworkLayer found on it. Construct must have created the container go first,
 * because the layer objects are parented under it.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// A connectivity network loaded from an entity json.
	/// Create new connectivity networks by using `"type": "ConnectivityNetwork"` in your asset json.
	/// </summary>
	[ContentCreationModel(entityType = typeof(ConnectivityNetwork))]
	public class CCConnectivityNetworkModel : CCGameObjectEntityModel<ConnectivityNetwork>
	{
		public string networkName;
		/// <summary>
		/// The JSON gives enum values by member name.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public BlockReason checkBlockMask;
		[JsonConverter(typeof(StringEnumConverter))]
		public ConnectivityMode connectivityMode;
		public JArray previewLayer;
		public JArray realityLayer;
		public JArray buildingConnectionsPreviewLayer;
		public string waypointSet;

		public override void LoadData()
		{
			obj.networkName = networkName;
			obj.checkBlockMask = checkBlockMask;
			obj.connectivityMode = connectivityMode;
			obj.waypointSet = ContentCreationUtil.ResolveGameDataAsset<ConnectivityWaypointSet>(waypointSet);

			// ParseGameObject walks each array element by element, so all three layer arrays must
			// be present; a component type that cannot be found throws InvalidOperationException.
			GameObject previewProto = ParseGameObject(previewLayer, "Preview");
			GameObject realityProto = ParseGameObject(realityLayer, "Reality");
			GameObject bcProto = ParseGameObject(buildingConnectionsPreviewLayer, "BuildingConnectionsPreview");

			// GetComponent gives null when a layer's array added no ConnectivityNetworkLayer, and
			// that null is what the field then holds.
			obj.previewLayer = previewProto.GetComponent<ConnectivityNetworkLayer>();
			obj.realityLayer = realityProto.GetComponent<ConnectivityNetworkLayer>();
			obj.buildingConnectionsPreviewLayer = bcProto.GetComponent<ConnectivityNetworkLayer>();
		}
	}
}
