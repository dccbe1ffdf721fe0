using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Footprint of a building: a rectangle of tiles given as offsets from the building's tile
	/// while it faces South, turned with the building.
	/// </summary>
	public class BuildingTopology : BuildingBehaviour
	{
		public int xMinOffset;

		public int xMaxOffset;

		public int yMinOffset;

		public int yMaxOffset;

		public int width
		{
			get
			{
				return this.xMaxOffset - this.xMinOffset + 1;
			}
		}

		public int height
		{
			get
			{
				return this.yMaxOffset - this.yMinOffset + 1;
			}
		}

		public int area
		{
			get
			{
				return this.width * this.height;
			}
		}

		public void InitFromRect(int xMin, int xMax, int yMin, int yMax)
		{
			this.xMinOffset = xMin;
			this.xMaxOffset = xMax;
			this.yMinOffset = yMin;
			this.yMaxOffset = yMax;
		}

		/// <summary>
		/// Sizes the building's box collider to the footprint.
		/// </summary>
		public void InitializeCollider()
		{
			BoxCollider slot = base.GetComponent<BoxCollider>();
			if (slot == null)
			{
				slot = base.gameObject.AddComponent<BoxCollider>();
			}
			slot.size = new Vector3((float)this.width, 1f, (float)this.height);
			slot.center = new Vector3((this.xMinOffset + this.xMaxOffset) * 0.5f, 0.5f, (this.yMinOffset + this.yMaxOffset) * 0.5f);
		}

		/// <summary>
		/// Tiles under the placed building.
		/// </summary>
		public void GetAffectedTiles(List<int> result)
		{
			this.GetAffectedTiles(base.building.tile, base.building.rotation, result);
		}

		/// <summary>
		/// Tiles the building would cover at tile with the given rotation; tiles off the map are
		/// left out.
		/// </summary>
		public void GetAffectedTiles(int tile, Direction rotation, List<int> result)
		{
			int x;
			int y;
			Tile.GetCoordinates(tile, out x, out y);
			for (int dy = this.yMinOffset; dy <= this.yMaxOffset; dy++)
			{
				for (int dx = this.xMinOffset; dx <= this.xMaxOffset; dx++)
				{
					int rx;
					int ry;
					Connection.RotateOffset(dx, dy, rotation, out rx, out ry);
					if (Tile.IsValid(x + rx, y + ry))
					{
						result.Add(Tile.GetIndex(x + rx, y + ry));
					}
				}
			}
		}

		/// <summary>
		/// Connection tiles of the building at tile, of one network or of all when networkName is
		/// null.
		/// </summary>
		public void GetConnectionTiles(List<int> result, int tile, Direction rotation, string networkName = null, bool includeInvisible = true)
		{
			BuildingConnectionManager connectionManager = base.GetComponent<BuildingConnectionManager>();
			if (connectionManager == null)
			{
				return;
			}
			int x;
			int y;
			Tile.GetCoordinates(tile, out x, out y);
			foreach (Connection connection in connectionManager.connections)
			{
				if ((networkName == null || connection.network == networkName) && (includeInvisible || !connection.invisible))
				{
					connection.GetConnectionTiles(x, y, rotation, result);
				}
			}
		}

		/// <summary>
		/// The ring of tiles just outside the footprint, going round it as PathHelper.MakePath does.
		/// </summary>
		public void GetPathAroundBuilding(int tile, Direction rotation, List<int> result, PathHelper.MakePathOptions options)
		{
			int x;
			int y;
			Tile.GetCoordinates(tile, out x, out y);
			int ax;
			int ay;
			int bx;
			int by;
			Connection.RotateOffset(this.xMinOffset, this.yMinOffset, rotation, out ax, out ay);
			Connection.RotateOffset(this.xMaxOffset, this.yMaxOffset, rotation, out bx, out by);
			PathHelper.MakePath(x + Mathf.Min(ax, bx) - 1, y + Mathf.Min(ay, by) - 1, x + Mathf.Max(ax, bx) + 1, y + Mathf.Max(ay, by) + 1, result, options);
		}
	}
}
