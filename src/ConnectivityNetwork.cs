using System.Linq;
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

		/// <summary>
		/// Blueprints copy the network's tiles.
		/// </summary>
		public bool suitableForBlueprint;

		/// <summary>
		/// Permit an actor needs on a tile to build the network there; none when null.
		/// </summary>
		[GameDataObjectProperty(typeof(PermitType))]
		public PermitType requiredPermit;

		[SavegameConstructorParams]
		public object[] constructorParams;

		/// <summary>What each layer wrote of itself at the last save, handed back to it on load.</summary>
		[SavegameSerialized]
		private byte[][] _savegameLayers;

		public void OnSavegameSerialize()
		{
			_savegameLayers = layers.Select(layer => layer.Serialize()).ToArray();
		}

		/// <summary>Each layer of a loaded network is set up with what it wrote of itself.</summary>
		public void OnSavegameDeserialize()
		{
			ConnectivityNetworkLayer[] all = layers.ToArray();
			for (int i = 0; i < all.Length; i++)
			{
				all[i].Initialize(_savegameLayers != null && i < _savegameLayers.Length ? _savegameLayers[i] : null);
			}

			_savegameLayers = null;
		}

		public void AfterSavegameLoad()
		{
			foreach (ConnectivityNetworkLayer layer in layers)
			{
				layer.AfterSavegameLoad();
			}
		}

		public IEnumerable<ConnectivityNetworkLayer> layers
		{
			get
			{
				return base.GetComponentsInChildren<ConnectivityNetworkLayer>(true);
			}
		}

		/// <summary>
		/// Finds where the network can be built; the reality layer's build pathfinder.
		/// </summary>
		public PathfinderInstance buildingPathfinder
		{
			get
			{
				return this.realityLayer.buildPathfinder;
			}
		}

		/// <summary>
		/// Finds routes for vehicles over what is built; the reality layer's pathfinder.
		/// </summary>
		public PathfinderInstance vehiclePathfinder
		{
			get
			{
				return this.realityLayer.pathfinder;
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
			// A loaded network's layers are set up with their saved data in OnSavegameDeserialize.
			if (!ManagerBehaviour<World>.instance.isLoadedFromSavegame)
			{
				foreach (ConnectivityNetworkLayer layer in network.layers)
				{
					layer.Initialize(null);
				}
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
