using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Evens out the terrain: each pass sets every tile to the rounded average of itself and its
	/// four neighbours.
	/// </summary>
	public class SmoothWGOperation : WGOperation
	{
		public int passes = 1;

		public override WGResult Execute(WGBlackboard blackboard)
		{
			WorldHeight worldHeight = world.height;
			for (int pass = 0; pass < passes; pass++)
			{
				byte[] heights = worldHeight.heights;
				byte[] smoothed = (byte[])heights.Clone();
				for (int y = 0; y < World.Size; y++)
				{
					for (int x = 0; x < World.Size; x++)
					{
						int sum = heights[Tile.GetIndex(x, y)];
						int count = 1;
						for (int d = 0; d < 4; d++)
						{
							int nx = x + Tile.dirX[d];
							int ny = y + Tile.dirY[d];
							if (Tile.IsValid(nx, ny))
							{
								sum += heights[Tile.GetIndex(nx, ny)];
								count++;
							}
						}
						smoothed[Tile.GetIndex(x, y)] = (byte)Mathf.RoundToInt((float)sum / count);
					}
				}
				worldHeight.SetHeightData(smoothed);
			}
			return WGResult.Success();
		}
	}
}
