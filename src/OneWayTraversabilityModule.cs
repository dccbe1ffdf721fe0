using System.Collections.Generic;
using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// Makes tiles of the layer one-way: a one-way tile is left only in its direction and never
	/// entered against it. Tiles keep one slot of one-way state, slot 0.
	/// </summary>
	public class OneWayTraversabilityModule : ConnectivityNetworkLayerModule
	{
		/// <summary>
		/// Per tile: 0 for two-way, else 1 plus the direction of travel.
		/// </summary>
		private byte[] _oneWay;

		public override void Initialize(bool isLoadedFromSavegame)
		{
			this._oneWay = new byte[World.SizeIndex];
		}

		public bool IsOneWayTile(int tile, int direction = 0)
		{
			return direction == 0 && Tile.IsValid(tile) && this._oneWay[tile] != 0;
		}

		public bool IsOneWayTile(int x, int y, int direction)
		{
			return Tile.IsValid(x, y) && this.IsOneWayTile(Tile.GetIndex(x, y), direction);
		}

		/// <summary>
		/// The direction of travel of a one-way tile.
		/// </summary>
		public byte GetOneWayDirection(int tile, int direction = 0)
		{
			return (byte)(this._oneWay[tile] - 1);
		}

		/// <summary>
		/// Each tile of the path is made one-way in the direction towards the next tile; the last
		/// one keeps the direction of the step before it.
		/// </summary>
		public void MakePathOneWay(List<int> path, IActor actor)
		{
			for (int i = 0; i < path.Count; i++)
			{
				byte travel;
				if (i + 1 < path.Count)
				{
					travel = Tile.GetDirectionNonAdjacent(path[i], path[i + 1]);
				}
				else if (i > 0)
				{
					travel = Tile.GetDirectionNonAdjacent(path[i - 1], path[i]);
				}
				else
				{
					continue;
				}
				this._oneWay[path[i]] = (byte)(travel + 1);
				base.layer.QueueTileCacheUpdate(path[i]);
			}
		}

		public void MakePathTwoWay(List<int> path, IActor actor)
		{
			foreach (int tile in path)
			{
				this._oneWay[tile] = 0;
				base.layer.QueueTileCacheUpdate(tile);
			}
		}

		public override bool IsTraversable(int fromX, int fromY, int toX, int toY)
		{
			byte step = (byte)Tile.GetDirection(fromX, fromY, toX, toY);
			int from = Tile.GetIndex(fromX, fromY);
			int to = Tile.GetIndex(toX, toY);
			if (this.IsOneWayTile(from) && this.GetOneWayDirection(from) != step)
			{
				return false;
			}
			if (this.IsOneWayTile(to) && this.GetOneWayDirection(to) == Tile.InvertDirection(step))
			{
				return false;
			}
			return true;
		}

		public override void OnPostRemove(int tile, byte prevConnectivity)
		{
			this._oneWay[tile] = 0;
		}

		public override void Serialize(BinaryWriter writer)
		{
			Serializer.Serialize(writer, this._oneWay);
		}

		public override void Deserialize(BinaryReader reader)
		{
			this._oneWay = (byte[])Serializer.Deserialize(reader);
		}

		public override void Clear()
		{
			System.Array.Clear(this._oneWay, 0, this._oneWay.Length);
		}
	}
}
