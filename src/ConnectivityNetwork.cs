using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A network such as roads or rails: its settings and its layers (child objects). The reality
	/// layer holds what is built; the preview layers show what would be built.
	/// </summary>
	[SavegameEntityObject]
	public class ConnectivityNetwork : MonoBehaviour
	{
		public string networkName;

		/// <summary>
		/// Tiles blocked for any of these reasons cannot hold the network.
		/// </summary>
		public BlockReason checkBlockMask;

		public ConnectivityMode connectivityMode;

		public ConnectivityNetworkLayer previewLayer;

		public ConnectivityNetworkLayer realityLayer;

		public ConnectivityNetworkLayer buildingConnectionsPreviewLayer;

		public bool canBeDemolished = true;

		/// <summary>
		/// Buildings may be placed over the network; the pieces under them are removed.
		/// </summary>
		public bool canBeBuiltOnTop;

		[SavegameConstructorParams]
		public object[] constructorParams;

		public IEnumerable<ConnectivityNetworkLayer> layers
		{
			get
			{
				return base.GetComponentsInChildren<ConnectivityNetworkLayer>(true);
			}
		}

		/// <summary>
		/// Number of neighbours a tile can link to: 4 for direct networks, 8 for diagonal ones.
		/// </summary>
		public int possibleConnectionDirections
		{
			get
			{
				return (this.connectivityMode == ConnectivityMode.Direct) ? 4 : 8;
			}
		}

		/// <summary>
		/// Makes the network of a game data prefab for this game, registers it and sets up its layers.
		/// </summary>
		[SavegameEntityConstructor]
		public static ConnectivityNetwork Create(ConnectivityNetwork prefab)
		{
			ConnectivityNetwork network = Object.Instantiate<ConnectivityNetwork>(prefab, SceneFolders.GetFolder("NetworksFolder", null));
			network.name = prefab.name;
			network.gameObject.SetActive(true);
			network.constructorParams = new object[]
			{
				SavegamePrefabIdentifier.Create(typeof(ConnectivityNetwork), prefab.name)
			};
			ManagerBehaviour<ConnectivityNetworkManager>.instance.Register(network);
			foreach (ConnectivityNetworkLayer layer in network.layers)
			{
				layer.Initialize(null);
			}
			return network;
		}

		public bool At(int tile)
		{
			return this.realityLayer.At(tile, false);
		}

		public void OnBuiltOnTop(int tile)
		{
			if (this.realityLayer.At(tile, true))
			{
				this.realityLayer.Remove(tile, true);
			}
		}
	}
}
