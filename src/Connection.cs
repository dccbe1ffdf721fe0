using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A tile next to a building where one of its networks connects, given for the building
	/// facing South: its offset from the building's tile and the direction it leads away from
	/// the building. The network piece placed there links back towards the building.
	/// </summary>
	[Serializable]
	public class Connection
	{
		/// <summary>
		/// Name of the connectivity network.
		/// </summary>
		public string network;

		public int x;

		public int y;

		public Direction direction;

		public int tier;

		/// <summary>
		/// Counts for the building but places nothing on the map.
		/// </summary>
		public bool invisible;

		/// <summary>
		/// The network piece stays when the building is demolished.
		/// </summary>
		public bool preventDemolish;

		/// <summary>
		/// The game's network of that name; null when there is none.
		/// </summary>
		public ConnectivityNetwork networkManager
		{
			get
			{
				return ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(this.network);
			}
		}

		public Direction GetConnectionDirection(Direction extraRotation)
		{
			return Connection.Rotate(this.direction, extraRotation);
		}

		/// <summary>
		/// Adds the connection tile of a building at originX, originY turned by extraRotation.
		/// </summary>
		public List<int> GetConnectionTiles(int originX, int originY, Direction extraRotation, List<int> result = null)
		{
			ListPool<int>.GetIfNull(ref result);
			int dx;
			int dy;
			Connection.RotateOffset(this.x, this.y, extraRotation, out dx, out dy);
			result.Add(Tile.GetIndex(originX + dx, originY + dy));
			return result;
		}

		/// <summary>
		/// Connectivity of each tile from GetConnectionTiles: one link back towards the building.
		/// </summary>
		public byte[] GetConnectivities(Direction extraRotation)
		{
			Direction towardsBuilding = Tile.InvertDirection(this.GetConnectionDirection(extraRotation));
			return new byte[]
			{
				(byte)(1 << (int)towardsBuilding)
			};
		}

		/// <summary>
		/// Turns a straight direction by rotation quarter turns, e.g. South turned by East is East.
		/// </summary>
		public static Direction Rotate(Direction direction, Direction rotation)
		{
			return (Direction)(((int)direction + (int)rotation) % 4);
		}

		/// <summary>
		/// Turns an offset given for South-facing by rotation quarter turns, e.g. (0, -1) turned
		/// by East is (1, 0).
		/// </summary>
		public static void RotateOffset(int x, int y, Direction rotation, out int rx, out int ry)
		{
			rx = x;
			ry = y;
			for (int i = 0; i < (int)rotation % 4; i++)
			{
				int tmp = rx;
				rx = -ry;
				ry = tmp;
			}
		}
	}
}
