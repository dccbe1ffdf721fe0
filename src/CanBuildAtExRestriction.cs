/*
 * Checks whether a building can be placed over water by working out the placement's tiles from the
 * prefab's topology, not from the passed-in list. Connection tiles are checked first, and only
 * when validateConnectionTiles is set. Affected tiles are then checked in three groups:
 * water-tagged, partial-water-tagged, and untagged if validateAffectedTilesWithNoTag is set. The
 * first failing tile rejects the placement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Can Build At (Water)", menuName = "Rise of Industry/Restrictions/Can Build At (Water)")]
	public class CanBuildAtExRestriction : BuildingPlacementRestriction
	{
		[FormerlySerializedAs("_validateConnectionTiles")]
		public bool validateConnectionTiles = true;

		[FormerlySerializedAs("_validateAffectedTilesWithNoTag")]
		public bool validateAffectedTilesWithNoTag = true;

		[FormerlySerializedAs("_waterTag")]
		[NonLocalizedField]
		public string waterTag = "Water";

		[NonLocalizedField]
		public string partialWaterTag = "PartialWater";

		/// <summary>
		/// Water-tagged tiles shallower than this are rejected; the value is also formatted into
		/// the error text.
		/// </summary>
		[FormerlySerializedAs("_minimumWaterDepth")]
		public int minimumWaterDepth;

		/// <summary>
		/// One scratch buffer is shared by both checks, and each fill is preceded by a Clear, so
		/// the checks cannot run interleaved.
		/// </summary>
		private readonly List<int> _tilesToValidate = new List<int>();

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			BuildingTopology topology = prefab.topology;
			if (validateConnectionTiles && !ValidateConnectionTiles(tile, rotation, topology))
			{
				return false;
			}
			if (!ValidateAffectedTiles(tile, rotation, topology))
			{
				return false;
			}
			return true;
		}

		public override string GetValidationError()
		{
			// The error text may hold a format placeholder for the depth; if formatting throws,
			// the base message is used instead.
			try
			{
				return string.Format(validationError, minimumWaterDepth);
			}
			catch
			{
				return base.GetValidationError();
			}
		}

		private bool ValidateConnectionTiles(int tile, Direction rotation, BuildingTopology topology)
		{
			_tilesToValidate.Clear();
			topology.GetConnectionTiles(_tilesToValidate, tile, rotation);
			WorldBlock block = ManagerBehaviour<World>.instance.block;
			List<ConnectivityNetwork> networkEntities = ManagerBehaviour<ConnectivityNetworkManager>.instance.networkEntities;
			foreach (int connectionTile in _tilesToValidate)
			{
				// A connection tile fails if it is blocked for networks, if it lies on any network
				// that cannot be demolished, or if it holds a bridge or tunnel entrance.
				if (block.IsBlocked(connectionTile, BlockReason.CantBuildNetwork))
				{
					return false;
				}
				foreach (ConnectivityNetwork network in ManagerBehaviour<ConnectivityNetworkManager>.instance.networks.Values)
				{
					if (network.At(connectionTile) && !network.canBeDemolished)
					{
						return false;
					}
					TunnelBridgeModule tunnelBridgeModule = network.realityLayer.GetModule<TunnelBridgeModule>();
					if (tunnelBridgeModule != null && tunnelBridgeModule.HasBridgeOrTunnelEntrance(connectionTile))
					{
						return false;
					}
				}
			}
			return true;
		}

		private bool ValidateAffectedTiles(int tile, Direction rotation, BuildingTopology topology)
		{
			WorldWater water = World.Water;
			WorldBlock block = World.Block;
			_tilesToValidate.Clear();
			// For example, with minimumWaterDepth 2, a water tile of depth 1 fails, and so does a
			// tile that is not water at all.
			topology.GetAffectedTilesWithTag(tile, rotation, waterTag, _tilesToValidate);
			foreach (int waterTile in _tilesToValidate)
			{
				if (!water.IsWater(waterTile) || water.GetWaterDepth(waterTile) < minimumWaterDepth || block.IsBlocked(waterTile, BlockReason.CantBuildResourceOnWater))
				{
					return false;
				}
			}
			_tilesToValidate.Clear();
			topology.GetAffectedTilesWithTag(tile, rotation, partialWaterTag, _tilesToValidate);
			foreach (int partialWaterTile in _tilesToValidate)
			{
				// A partial-water tile fails only when it is blocked for building and is also not
				// partially water.
				if (block.IsBlocked(partialWaterTile, BlockReason.CantBuild) && !water.IsPartiallyWater(partialWaterTile))
				{
					return false;
				}
			}
			if (validateAffectedTilesWithNoTag)
			{
				_tilesToValidate.Clear();
				// Untagged tiles need only be free of the CantBuild block.
				topology.GetAffectedTilesWithNoTag(tile, rotation, _tilesToValidate);
				foreach (int untaggedTile in _tilesToValidate)
				{
					if (block.IsBlocked(untaggedTile, BlockReason.CantBuild))
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
