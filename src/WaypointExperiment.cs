/*
 * Debug tool for road waypoint generation. Two clicks on road tiles choose a start and an end. A
 * vehicle path between them is turned into a WaypointPath. Gizmos draw the endpoints, the per-tile
 * waypoint data and the resulting path. A third click discards the pair and sets a new start.
 */
using UnityEngine;

namespace BelnoTor
{
  public class WaypointExperiment : MonoBehaviour
  {
    public float cornerTurnDistance;
    public float smoothness;

    ConnectivityNetwork network;
    Path _path;
    WaypointPath waypointPath;
  
    void Start()
    {
      network = ConnectivityNetworkManager.instance.GetNetwork("Road");
    }

    void Update()
    {
      // A click counts only when off the UI and on a tile for which the road network's reality
      // layer returns true.
      var leftClickDown = Input.GetMouseButtonDown(0) && !Utils.IsPointerOverUI() && network.realityLayer.At(MousePos.tileIndex, false);
      if (leftClickDown)
      {
        // With both ends set, the next valid click first clears them and becomes the new start.
        if (_startTile != -1 && _endTile != -1)
        {
          _startTile = -1;
          _endTile = -1;
          _path = null;
        }
      
        if (_startTile == -1)
        {
          if (leftClickDown)
            _startTile = MousePos.tileIndex;
        }
        else
          _endTile = MousePos.tileIndex;

        if (_startTile != -1 && _endTile != -1)
        {
          _path = network.vehiclePathfinder.FindPath(_startTile, _endTile, null);
          // Waits for the pathfinder before its tiles are read.
          _path.WaitForReady(-1);
          waypointPath = new WaypointPath();
          GenerateWaypointPath(waypointPath, _path.tiles, default);
        }
      }
    }

    /// <summary>
    /// Builds positions in stages: per-tile data with tunnel, bridge and one-way modules, lane
    /// choice for left-handed traffic, raw positions, tunnel and corner waypoints, then merging
    /// close clumps.
    /// </summary>
    void GenerateWaypointPath(WaypointPath waypointPath, System.Collections.Generic.List<int> path, ReadOnlyList<Vector3> additionalPath)
    {
      // Pooled list; it is returned at the end and must not be kept past Return.
      System.Collections.Generic.List<Vector3> tempPositions = ListPool<Vector3>.Get();
      // waypointData is a field, so OnDrawGizmos draws the data from the last generation.
      waypointData.Clear();
      PathHelper.GenerateWaypointData(path, network, network.GetComponent<TunnelBridgeModule>(), network.realityLayer.GetComponent<OneWayTraversabilityModule>(), waypointData);
      PathHelper.ChooseLanes(waypointData, network, DriveLaneSide.LEFT_HANDED, 1);
      PathHelper.GeneratePositions(waypointData, tempPositions);
      PathHelper.InsertTunnelWaypoints(tempPositions, -2.0f, network.realityLayer.GetComponent<TunnelBridgeModule>());
      PathHelper.InsertTurningWaypoint(tempPositions, cornerTurnDistance, false, smoothness);
      PathHelper.MergeClumps(tempPositions, null, 0.01f, 1f);

      for (var i = 0; i < tempPositions.Count; i++)
        waypointPath.Add(tempPositions[i], default(Quaternion));
    
      waypointPath.ComputeOrientations(false, false);

      ListPool<Vector3>.Return(tempPositions);
    }


    public float alpha = 0.5f;
    private int _startTile = -1;
    private int _endTile = -1;
  
    private System.Collections.Generic.List<PathHelper.WaypointTileData> waypointData = new System.Collections.Generic.List<PathHelper.WaypointTileData>();

    private struct WaypointData
    {
      private int pathIndex;
      private bool isWormhole;
    }
  
    private void OnDrawGizmos()
    {
      if (_startTile != -1)
      {
        Gizmos.color = new Color(1,1,0,alpha);
        Gizmos.DrawSphere(World.Pos(_startTile), 0.4f);
      }
      if (_endTile != -1)
      {
        Gizmos.color = new Color(1,1,0,alpha);
        Gizmos.DrawSphere(World.Pos(_endTile), 0.4f);
      }

      var planeBoundsSize = new Vector3(1,4,1);
    
      for (var i = 0; i < waypointData.Count; i++)
      {
        Gizmos.color = new Color(1,0,0,alpha);
        var tilePos = World.Pos(waypointData[i].index);
        Gizmos.DrawWireCube(tilePos, planeBoundsSize);

      
        // Projects the tile centre onto its plane, draws a thin square tilted to the plane normal,
        // then resets the matrix so later gizmos draw in world space.
        var planePos = waypointData[i].plane.ClosestPointOnPlane(tilePos);
        var position = planePos;
        var axis = Vector3.up;
      
        var plane = waypointData[i].plane;
      
        Gizmos.matrix = Matrix4x4.TRS(position, Quaternion.FromToRotation(axis, plane.normal), Vector3.one);
        Gizmos.DrawCube(Vector3.zero, new Vector3(1,0.05f,1) );
        Gizmos.matrix = Matrix4x4.identity;
      
        GizmosEx.Arrow(planePos, waypointData[i].plane.normal, 0.25f, 20f);
        Gizmos.color = new Color(0,0,1,alpha*2);
        Gizmos.DrawCube(waypointData[i].position, Vector3.one * 0.1f);
      }
      Gizmos.color = Color.white;
      waypointPath?.DebugDrawGizmos();
    }
  }
}
