using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// An exported world: terrain per tile (height, water, biome) and what stood on it: regions
	/// with their resource sites and settlements, resources, roads, buildings and the state's road
	/// connections.
	/// </summary>
	public class WorldData : ScriptableObject
	{
		[Serializable]
		public class ExportedResourceSite
		{
			public ResourceNode resource;
			public int center;
			public int amount;
			public int[] nodeTiles = new int[0];
		}

		[Serializable]
		public class ExportedRegion
		{
			public int center;
			public int[] tiles = new int[0];
			public bool grantPermitToPlayer;
			public ExportedResourceSite[] sites = new ExportedResourceSite[0];

			public bool hasSettlement;
			public string settlementName;
			public SettlementType settlementType;
			public int settlementPopulation;
			public SettlementConfig config;
		}

		[Serializable]
		public class ExportedResource
		{
			public ResourceNode prefab;
			public int tile;
		}

		/// <summary>
		/// Road tiles in path order with their tiers and connectivity; settlement names the owner
		/// ("State" for the state, empty for the default owner).
		/// </summary>
		[Serializable]
		public class ExportedRoadList
		{
			public string settlement;
			public int[] roads = new int[0];
			public int[] tiers = new int[0];
			public byte[] connectivity = new byte[0];
		}

		[Serializable]
		public class ExportedAdditionalConnections
		{
			public string network;
			public ExportedRoadList[] connections = new ExportedRoadList[0];
		}

		[Serializable]
		public class ExportedJob
		{
			public string destination;
			public ProductDefinition product;
		}

		[Serializable]
		public class ExportedBuilding
		{
			public string guid;
			public Building prefab;
			public int tile;
			public int rotation;
			public bool playerOwned;
			public string settlement;
			public string context;
			public Recipe recipe;
			public ProductDefinition[] storage = new ProductDefinition[0];
			public ExportedJob[] manualDestinations = new ExportedJob[0];
		}

		public List<byte> height = new List<byte>();
		public List<byte> water = new List<byte>();
		public List<byte> biomes = new List<byte>();

		public ExportedRegion[] regions = new ExportedRegion[0];
		public ExportedResource[] resources = new ExportedResource[0];
		public ExportedRoadList[] roads = new ExportedRoadList[0];
		public ExportedAdditionalConnections[] additionalConnections;
		public ExportedBuilding[] buildings = new ExportedBuilding[0];
		public int[] stateConnections = new int[0];
	}
}
