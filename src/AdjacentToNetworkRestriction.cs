using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Requires a tile of the named network right next to (not under) the building's footprint.
	/// </summary>
	public class AdjacentToNetworkRestriction : BuildingPlacementRestriction
	{
		[NonLocalizedField]
		public string networkName;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(networkName);
			// An unknown network name lets the placement pass, as ConnectedToNetworkRestriction does.
			if (network == null)
			{
				return true;
			}

			foreach (int affectedTile in affectedTiles)
			{
				Tile.GetCoordinates(affectedTile, out int x, out int y);
				for (int d = 0; d < 4; d++)
				{
					int nx = x + Tile.dirX[d];
					int ny = y + Tile.dirY[d];
					if (!Tile.IsValid(nx, ny))
					{
						continue;
					}

					int neighbour = Tile.GetIndex(nx, ny);
					if (!affectedTiles.Contains(neighbour) && network.At(neighbour))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
