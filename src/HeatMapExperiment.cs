/*
 * Simulates moving heat sources on a SIZE×SIZE grid and shows the grid as a point-filtered
 * texture. Each frame, Update first waits for the previous job chain and copies the grid into the
 * texture. It then adjusts the set of moving child transforms and schedules three jobs: move the
 * children, stamp full red under each one, then fade every cell. The grid is a persistent
 * NativeArray shared by the heat and cool jobs and disposed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Jobs;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace BelnoTor
{
  public class HeatMapExperiment : MonoBehaviour
  {
    public const int SIZE = 1024;

    private Color32[] colors = new Color32[SIZE * SIZE];
    private NativeArray<Color32> tiles;
    private NativeArray<Vector3> directions;

    /// <summary>
    /// Shifts mapped coordinates so the local origin lands at the grid centre, cell 512 on each
    /// axis.
    /// </summary>
    private Vector3 offset = new Vector3(SIZE / 2f, SIZE / 2f, 0);

    public Texture2D texture;
    
    private JobHandle handle;
    private TransformAccessArray transformArray;

    public int hotTiles;
    /// <summary>
    /// Half-extents of the area the children move in; HeatUpJob maps plus and minus these onto the
    /// full grid width.
    /// </summary>
    Vector3 screenSize = new Vector3(6.25f, 5f, 0f);

    public Material material;
    
    void Start()
    {
      texture = new Texture2D(SIZE, SIZE, TextureFormat.RGBA32, false);
      texture.filterMode = FilterMode.Point;
      material.mainTexture = texture;
      
      tiles = new NativeArray<Color32>(SIZE * SIZE, Allocator.Persistent, NativeArrayOptions.ClearMemory);
      // The starting count caps later resizing, and directions is never longer than it.
      maxHotTiles = hotTiles;
      directions = new NativeArray<Vector3>(hotTiles, Allocator.Persistent, NativeArrayOptions.ClearMemory);
      transformArray = new TransformAccessArray(hotTiles);

      for (int i = 0; i < hotTiles; i++)
      {
        transformArray.Add(AddChild(i));
      }
      
      coolDownJob = new CoolDownJob()
      {
        mapdata = tiles
      };
      heatUpJob = new HeatUpJob()
      {
        screenSize = screenSize,
        size = SIZE,
        halfSize = offset,
        mapdata = tiles
      };
      moveJob = new MoveTransformJob()
      {
        direction = directions,
        screenSize = screenSize,
        screenRect = new Rect(Vector2.zero, (Vector2)screenSize),
        speed = moveSpeed / SIZE
      };

    }

    private Transform AddChild(int index)
    {
      GameObject child = new GameObject();
      child.transform.SetParent(transform);
      // Direction of length at most 1; index must be below directions.Length.
      directions[index] = UnityEngine.Random.insideUnitCircle;
      return child.transform;
    }

    [BurstCompile]
    private struct CoolDownJob : IJobParallelFor
    {
      public NativeArray<Color32> mapdata;
      public int cooldownSpeed;
      
      public void Execute(int index)
      {
        // Example: r 255 with cooldownSpeed 5 becomes 250, and r 3 clamps to 0; the other channels
        // are zeroed.
        mapdata[index] = new Color32(
          (byte)(Mathf.Max(0,mapdata[index].r - cooldownSpeed)), 
          0,
          0,
          0);
      }
    }

    [BurstCompile]
    private struct MoveTransformJob : IJobParallelForTransform
    {
      public Vector3 screenSize;
      public Rect screenRect;
      public float speed;
      public NativeArray<Vector3> direction;
      
      public void Execute(int index, TransformAccess transform)
      {
        Vector3 dir = direction[index];
        transform.localPosition += dir * speed;
        // The position is checked against the screen bounds, so the bounce runs only for points
        // outside them.
        if (Mathf.Abs(transform.localPosition.x) > screenSize.x || Mathf.Abs(transform.localPosition.y) > screenSize.y)
        {
          if (transform.localPosition.x > screenSize.x || transform.localPosition.x < -screenSize.x) dir.x*= -1;
          if (transform.localPosition.y > screenSize.y || transform.localPosition.y < -screenSize.y) dir.y*= -1;

          direction[index] = dir;
        }
      }
    }

    [BurstCompile]
    private struct HeatUpJob : IJobParallelForTransform
    {
      /// <summary>
      /// Each job index writes the cell under its child rather than its own index. Children on the
      /// same cell write the same value.
      /// </summary>
      [NativeDisableParallelForRestriction]
      public NativeArray<Color32> mapdata;
      public int size;
      public Vector3 halfSize;
      public Vector3 screenSize;

      public void Execute(int index, TransformAccess transform)
      {
        Vector3 localPosition = transform.localPosition;
        // Mirrors and scales the position: x 0 gives 512, x 6.25 gives 0, x -6.25 gives 1024,
        // which the check below rejects. y has an extra -1, so y 0 lands on row 511.
        localPosition.x = ((-localPosition.x / screenSize.x) * 0.5f * size) + halfSize.x;
        localPosition.y = ((-localPosition.y / screenSize.y) * 0.5f * size) + halfSize.y - 1;
        if (localPosition.x < size && 
            localPosition.x >= 0 && 
            localPosition.y < size && 
            localPosition.y >= 0)
        {
          // Row-major index: cell x 10, y 2 is 2 * 1024 + 10 = 2058.
          int i_ = (((int)localPosition.y) * size + (int)localPosition.x);
          mapdata[i_] = new Color32(255,0,0,0);
        }
      }
    }

    private CoolDownJob coolDownJob;
    private HeatUpJob heatUpJob;
    private MoveTransformJob moveJob;

    void Update()
    {
      // The previous chain must finish before the main thread reads tiles or changes
      // transformArray, which the jobs use.
      handle.Complete();
      if(Input.GetKeyDown(KeyCode.Space) && transformArray.length < directions.Length)
        transformArray.Add(Instantiate(transformArray[UnityEngine.Random.Range(0, transformArray.length)].gameObject, transform).transform);
      if (handle.IsCompleted)
      {
        WriteToTexture();
      }

      // Resizes only while hotTiles stays below the starting count, so AddChild's index stays
      // inside directions.
      if (hotTiles != transformArray.length && hotTiles < maxHotTiles)
      {
        while (transformArray.length != hotTiles)
        {
          if (transformArray.length < hotTiles)
          {
            transformArray.Add(AddChild(transformArray.length));
          }
          else transformArray.RemoveAtSwapBack(transformArray.length - 1);
        }
      }

      // Example: moveSpeed 1 moves a child 1/1024 local units per frame along its direction.
      moveJob.speed = moveSpeed / SIZE;
      coolDownJob.cooldownSpeed  = cooldownSpeed;
      
      // Order is move, heat, cool, so a freshly heated cell is already faded once when copied next
      // frame: with cooldownSpeed 5 it shows 250, not 255.
      handle = coolDownJob.Schedule(tiles.Length, 64,heatUpJob.Schedule(transformArray,moveJob.Schedule(transformArray)));
      JobHandle.ScheduleBatchedJobs();
    }

    private float maxHotTiles;
    public float moveSpeed = 1;
    public int cooldownSpeed = 5;

    private void WriteToTexture()
    {
      // Raw copy relies on Color32 matching RGBA32 layout, 4 bytes per cell.
      texture.LoadRawTextureData(tiles);
      texture.Apply();
    }

    private void OnDestroy()
    {
      // Completing the chain first keeps running jobs from touching disposed arrays.
      handle.Complete();
      tiles.Dispose();
      directions.Dispose();
      transformArray.Dispose();
    }
  }
}
