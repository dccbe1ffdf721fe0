using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Helpers for laying paths on connectivity networks.
	/// </summary>
	public static class ConnectivityUtils
	{
		/// <summary>
		/// The connectivity bits of each tile of a path: each tile links to the tile before and
		/// after it when they are neighbours.
		/// </summary>
		public static byte[] CalculateConnectivities(List<int> path)
		{
			var connectivities = new byte[path.Count];
			for (int i = 0; i < path.Count; i++)
			{
				if (i > 0 && Tile.IsAdjacent(path[i], path[i - 1]))
				{
					connectivities[i] |= Tile.GetConnectivity(path[i], path[i - 1]);
				}

				if (i < path.Count - 1 && Tile.IsAdjacent(path[i], path[i + 1]))
				{
					connectivities[i] |= Tile.GetConnectivity(path[i], path[i + 1]);
				}
			}

			return connectivities;
		}

		/// <summary>
		/// Places the path for the owner when the layer accepts it; false, with the reason logged,
		/// when it does not.
		/// </summary>
		public static bool PlacePathAndValidate(ConnectivityNetworkLayer layer, List<int> path, IActor owner)
		{
			if (!layer.ValidatePathPlacement(path, out string validationError))
			{
				Debug.LogWarning(validationError);
				return false;
			}

			layer.PlacePath(path, owner);
			return true;
		}

		/// <summary>
		/// Places the path for the owner, taking over the owner of tiles that have one when
		/// forceReplaceOwner is set, and gives it the tier.
		/// </summary>
		public static void PlacePath(ConnectivityNetworkLayer layer, List<int> path, int tier, bool forceReplaceOwner, IActor owner, byte[] connectivities = null)
		{
			layer.PlacePath(path, owner, connectivities, forceReplaceOwner ? ConnectivityNetworkLayer.PlaceOptions.FORCE_REPLACE_OWNER : ConnectivityNetworkLayer.PlaceOptions.NONE);
			TierModule tierModule = layer.GetModule<TierModule>();
			if (tierModule != null)
			{
				tierModule.SetTierPath(path, (byte)tier, owner);
			}
		}
	}
}
