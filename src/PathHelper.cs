using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public static class PathHelper
	{
		public enum MakePathOptions
		{
			INCLUDE_CORNERS,
			DO_NOT_INCLUDE_CORNERS
		}

		/// <summary>
		/// Adds the tiles on the border of the rectangle as one path going round it: the south
		/// side west to east, the east side south to north, the north side east to west, then the
		/// west side north to south. Without corners each side holds only the tiles between them.
		/// </summary>
		public static void MakePath(int minX, int minY, int maxX, int maxY, List<int> result, MakePathOptions options)
		{
			bool corners = options == MakePathOptions.INCLUDE_CORNERS;
			int start = corners ? 0 : 1;
			for (int x = minX + start; x < maxX; x++)
			{
				result.Add(Tile.GetIndex(x, minY));
			}
			for (int y = minY + start; y < maxY; y++)
			{
				result.Add(Tile.GetIndex(maxX, y));
			}
			for (int x = maxX - start; x > minX; x--)
			{
				result.Add(Tile.GetIndex(x, maxY));
			}
			for (int y = maxY - start; y > minY; y--)
			{
				result.Add(Tile.GetIndex(minX, y));
			}
		}

		/// <summary>
		/// Adds the tiles on the straight line from one end of a wormhole (bridge or tunnel) to the
		/// other, from start to end, with or without the two ends.
		/// </summary>
		public static void GetTilesInbetweenWormhole(int start, int end, bool excludeEnds, List<int> result)
		{
			Tile.GetCoordinates(start, out int startX, out int startY);
			Tile.GetCoordinates(end, out int endX, out int endY);
			int stepX = System.Math.Sign(endX - startX);
			int stepY = System.Math.Sign(endY - startY);
			int count = System.Math.Max(System.Math.Abs(endX - startX), System.Math.Abs(endY - startY));
			for (int i = excludeEnds ? 1 : 0; i <= (excludeEnds ? count - 1 : count); i++)
			{
				result.Add(Tile.GetIndex(startX + i * stepX, startY + i * stepY));
			}
		}

		/// <summary>
		/// What a tile of a vehicle path gives its waypoint: the tile, the point vehicles pass
		/// (the tile centre until a lane is chosen), the plane of its ground and whether the tile
		/// is one-way.
		/// </summary>
		public struct WaypointTileData
		{
			public int index;
			public Vector3 position;
			public Plane plane;
			public bool isOneWay;
		}

		/// <summary>
		/// Sideways distance of a lane's middle from the middle of the road, per lane.
		/// </summary>
		private const float LANE_OFFSET = 0.25f;

		/// <summary>
		/// Adds the waypoint data of each tile of the path, in order.
		/// </summary>
		public static void GenerateWaypointData(List<int> path, ConnectivityNetwork network, TunnelBridgeModule tunnelBridge, OneWayTraversabilityModule oneWay, List<WaypointTileData> result)
		{
			for (int i = 0; i < path.Count; i++)
			{
				int tile = path[i];
				result.Add(new WaypointTileData
				{
					index = tile,
					position = Tile.GetPositionTileCenter(tile),
					plane = PathHelper.GetGroundPlane(tile),
					isOneWay = oneWay != null && oneWay.IsOneWayTile(tile)
				});
			}
		}

		/// <summary>
		/// Moves the waypoint of each tile of the network sideways to the driving side, lane
		/// lanes out from the middle, across the heading from the tile before to the tile after.
		/// One-way tiles are driven in the middle; tiles off the network keep their point.
		/// </summary>
		public static void ChooseLanes(List<WaypointTileData> data, ConnectivityNetwork network, DriveLaneSide side, int lane)
		{
			for (int i = 0; i < data.Count; i++)
			{
				WaypointTileData tileData = data[i];
				if (tileData.isOneWay || !network.At(tileData.index))
				{
					continue;
				}
				Vector3 from = Tile.GetPositionTileCenter(data[i > 0 ? i - 1 : i].index);
				Vector3 to = Tile.GetPositionTileCenter(data[i + 1 < data.Count ? i + 1 : i].index);
				Vector3 heading = new Vector3(to.x - from.x, 0f, to.z - from.z);
				if (heading.sqrMagnitude < 1E-08f)
				{
					continue;
				}
				Vector3 right = Vector3.Cross(Vector3.up, heading.normalized);
				float offset = lane * PathHelper.LANE_OFFSET * (side == DriveLaneSide.RIGHT_HANDED ? 1f : -1f);
				tileData.position += right * offset;
				data[i] = tileData;
			}
		}

		/// <summary>
		/// Adds the waypoint of each tile, set onto the tile's ground plane.
		/// </summary>
		public static void GeneratePositions(List<WaypointTileData> data, List<Vector3> positions)
		{
			for (int i = 0; i < data.Count; i++)
			{
				Vector3 position = data[i].position;
				position.y -= data[i].plane.GetDistanceToPoint(position) / data[i].plane.normal.y;
				positions.Add(position);
			}
		}

		/// <summary>
		/// Between two points on the ends of a tunnel, adds two points depth below the line
		/// joining them, a quarter of the way from each end. Bridges are left as they are.
		/// </summary>
		public static void InsertTunnelWaypoints(List<Vector3> positions, float depth, TunnelBridgeModule tunnelBridge)
		{
			if (tunnelBridge == null)
			{
				return;
			}
			for (int i = positions.Count - 2; i >= 0; i--)
			{
				int from = Tile.GetIndex(positions[i]);
				int to = Tile.GetIndex(positions[i + 1]);
				int exit;
				int bridgeExit;
				if (tunnelBridge.TryGetBridgeOrTunnelExit(from, out exit) && exit == to && !tunnelBridge.TryGetBridgeExit(from, out bridgeExit))
				{
					Vector3 down = Vector3.up * depth;
					positions.Insert(i + 1, Vector3.Lerp(positions[i], positions[i + 1], 0.75f) + down);
					positions.Insert(i + 1, Vector3.Lerp(positions[i], positions[i + 1], 0.25f) + down);
				}
			}
		}

		/// <summary>
		/// Cuts each corner of the line: the corner point gives way to a point turnDistance before
		/// it, a middle point and a point turnDistance after it (at most half of each side). The
		/// middle point lies between the corner (smoothness 0) and the middle of the curve from
		/// the first to the last point (smoothness 1); keepCorner keeps the corner itself instead.
		/// </summary>
		public static void InsertTurningWaypoint(List<Vector3> positions, float turnDistance, bool keepCorner, float smoothness)
		{
			for (int i = positions.Count - 2; i >= 1; i--)
			{
				Vector3 corner = positions[i];
				Vector3 inDir = corner - positions[i - 1];
				Vector3 outDir = positions[i + 1] - corner;
				float inLength = inDir.magnitude;
				float outLength = outDir.magnitude;
				if (inLength < 1E-04f || outLength < 1E-04f || Vector3.Dot(inDir / inLength, outDir / outLength) > 0.999f)
				{
					continue;
				}
				Vector3 entry = corner - inDir / inLength * Mathf.Min(turnDistance, inLength * 0.5f);
				Vector3 exit = corner + outDir / outLength * Mathf.Min(turnDistance, outLength * 0.5f);
				Vector3 curveMiddle = 0.25f * entry + 0.5f * corner + 0.25f * exit;
				positions[i] = keepCorner ? corner : Vector3.Lerp(corner, curveMiddle, smoothness);
				positions.Insert(i + 1, exit);
				positions.Insert(i, entry);
			}
		}

		/// <summary>
		/// Merges runs of points each closer than mergeDistance to the one before into their
		/// average, a run reaching at most maxClumpLength from its first point. Rotations, when
		/// given, are kept in step: each merged point keeps the rotation of the run's first.
		/// </summary>
		public static void MergeClumps(List<Vector3> positions, List<Quaternion> rotations, float mergeDistance, float maxClumpLength)
		{
			int write = 0;
			int i = 0;
			while (i < positions.Count)
			{
				int end = i + 1;
				Vector3 sum = positions[i];
				while (end < positions.Count && Vector3.Distance(positions[end - 1], positions[end]) < mergeDistance && Vector3.Distance(positions[i], positions[end]) <= maxClumpLength)
				{
					sum += positions[end];
					end++;
				}
				positions[write] = sum / (end - i);
				if (rotations != null)
				{
					rotations[write] = rotations[i];
				}
				write++;
				i = end;
			}
			positions.RemoveRange(write, positions.Count - write);
			if (rotations != null)
			{
				rotations.RemoveRange(write, rotations.Count - write);
			}
		}

		/// <summary>
		/// The plane of a tile's ground through its centre, sloped as its corner heights are.
		/// </summary>
		private static Plane GetGroundPlane(int tile)
		{
			World.Height.GetCorners(tile, out byte h00, out byte h10, out byte h01, out byte h11);
			float level = World.Height.levelHeight;
			float slopeX = (h10 + h11 - h00 - h01) * 0.5f * level;
			float slopeZ = (h01 + h11 - h00 - h10) * 0.5f * level;
			return new Plane(new Vector3(-slopeX, 1f, -slopeZ), Tile.GetPositionTileCenter(tile));
		}
	}
}
