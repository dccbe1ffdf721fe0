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

		public ConnectivityWaypointSet waypointSet;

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

		/// <summary>Each layer writes itself into the constructor's parameters, so that a loaded network's layers are set up with it before the buildings are made again.</summary>
		public void OnSavegameSerialize()
		{
			constructorParams = new object[] { constructorParams[0], layers.Select(layer => layer.Serialize()).ToArray() };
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
		/// Makes the network of a game data prefab for this game, registers it and sets up its layers,
		/// on load with what each of them wrote of itself.
		/// </summary>
		[SavegameEntityConstructor]
		public static ConnectivityNetwork Create(ConnectivityNetwork prefab, byte[][] savegameLayers = null)
		{
			ConnectivityNetwork network = Object.Instantiate<ConnectivityNetwork>(prefab, SceneFolders.GetFolder("NetworksFolder", null));
			network.name = prefab.name;
			network.gameObject.SetActive(true);
			network.constructorParams = new object[]
			{
				SavegamePrefabIdentifier.Create(typeof(ConnectivityNetwork), prefab.name)
			};
			ManagerBehaviour<ConnectivityNetworkManager>.instance.Register(network);
			ConnectivityNetworkLayer[] layers = network.layers.ToArray();
			for (int i = 0; i < layers.Length; i++)
			{
				layers[i].Initialize(savegameLayers != null && i < savegameLayers.Length ? savegameLayers[i] : null);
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
