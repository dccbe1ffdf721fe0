using System;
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

		[SerializeField]
		private BuildingTopologyEntry[] _affectedTiles;

		/// <summary>
		/// The footprint tile by tile; without an override it is the rectangle of the offsets.
		/// Setting it moves the offsets to the entries' bounds.
		/// </summary>
		public BuildingTopologyEntry[] affectedTiles
		{
			get
			{
				if (this._affectedTiles == null || this._affectedTiles.Length == 0)
				{
					List<BuildingTopologyEntry> entries = new List<BuildingTopologyEntry>();
					for (int dy = this.yMinOffset; dy <= this.yMaxOffset; dy++)
					{
						for (int dx = this.xMinOffset; dx <= this.xMaxOffset; dx++)
						{
							entries.Add(new BuildingTopologyEntry { offset = new Vector2Int(dx, dy) });
						}
					}
					this._affectedTiles = entries.ToArray();
				}
				return this._affectedTiles;
			}
			set
			{
				this._affectedTiles = value;
				if (value == null || value.Length == 0)
				{
					return;
				}
				this.xMinOffset = this.xMaxOffset = value[0].offset.x;
				this.yMinOffset = this.yMaxOffset = value[0].offset.y;
				foreach (BuildingTopologyEntry entry in value)
				{
					this.xMinOffset = Mathf.Min(this.xMinOffset, entry.offset.x);
					this.xMaxOffset = Mathf.Max(this.xMaxOffset, entry.offset.x);
					this.yMinOffset = Mathf.Min(this.yMinOffset, entry.offset.y);
					this.yMaxOffset = Mathf.Max(this.yMaxOffset, entry.offset.y);
				}
			}
		}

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
			this._affectedTiles = null;
		}

		/// <summary>
		/// Sizes the building's box collider to the footprint. The building's rotation (Tile.GetRotation)
		/// turns its object half a turn further than Connection.RotateOffset turns the offsets, so the
		/// box is centred on the offsets turned by half a turn.
		/// </summary>
		public void InitializeCollider()
		{
			BoxCollider boxCollider = base.GetComponent<BoxCollider>();
			if (boxCollider == null)
			{
				boxCollider = base.gameObject.AddComponent<BoxCollider>();
			}
			boxCollider.size = new Vector3(this.width, 1f, this.height);
			boxCollider.center = new Vector3((this.xMinOffset + this.xMaxOffset) * -0.5f, 0.5f, (this.yMinOffset + this.yMaxOffset) * -0.5f);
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
			this.AddAffectedTiles(tile, rotation, result, (BuildingTopologyEntry entry) => true);
		}

		/// <summary>
		/// Footprint tiles whose entry carries the tag.
		/// </summary>
		public void GetAffectedTilesWithTag(int tile, Direction rotation, string tag, List<int> result)
		{
			this.AddAffectedTiles(tile, rotation, result, (BuildingTopologyEntry entry) => entry.tags != null && Array.IndexOf(entry.tags, tag) >= 0);
		}

		/// <summary>
		/// Footprint tiles whose entry carries no tag.
		/// </summary>
		public void GetAffectedTilesWithNoTag(int tile, Direction rotation, List<int> result)
		{
			this.AddAffectedTiles(tile, rotation, result, (BuildingTopologyEntry entry) => entry.tags == null || entry.tags.Length == 0);
		}

		private void AddAffectedTiles(int tile, Direction rotation, List<int> result, Predicate<BuildingTopologyEntry> match)
		{
			int x;
			int y;
			Tile.GetCoordinates(tile, out x, out y);
			foreach (BuildingTopologyEntry entry in this.affectedTiles)
			{
				if (!match(entry))
				{
					continue;
				}
				int rx;
				int ry;
				Connection.RotateOffset(entry.offset.x, entry.offset.y, rotation, out rx, out ry);
				if (Tile.IsValid(x + rx, y + ry))
				{
					result.Add(Tile.GetIndex(x + rx, y + ry));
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
		/// A connection tile of the placed building to the network, or -1 when it has none.
		/// </summary>
		public int GetAnyConnectionTile(string networkName, bool includeInvisible)
		{
			List<int> tiles = ListPool<int>.Get();
			this.GetConnectionTiles(tiles, base.building.tile, base.building.rotation, networkName, includeInvisible);
			int tile = tiles.Count > 0 ? tiles[0] : -1;
			ListPool<int>.Return(tiles);
			return tile;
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
