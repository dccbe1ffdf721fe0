using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Makes the mesh of one drawing region from its corner heights (see
	/// WorldHeight.GetRegionHeights): two triangles per tile, with the corner's biome in the uv.
	/// </summary>
	public class TerrainMeshGenerator
	{
		/// <summary>
		/// The terrain mesh of the region; triangles is a scratch list for the indices.
		/// </summary>
		public Mesh Create(byte[] heights, Biome[] biomes, List<int> triangles)
		{
			return Create(heights, biomes, triangles, 0f, false);
		}

		/// <summary>
		/// With water set, the mesh is the water surface at waterLevel over the tiles that have a
		/// corner below it.
		/// </summary>
		public Mesh Create(byte[] heights, Biome[] biomes, List<int> triangles, float waterLevel, bool water)
		{
			int side = WorldVisuals.REGION_SIZE + 1;
			float levelHeight = World.Height.levelHeight;
			List<Vector3> vertices = new List<Vector3>(side * side);
			List<Vector2> uvs = new List<Vector2>(side * side);
			for (int j = 0; j < side; j++)
			{
				for (int i = 0; i < side; i++)
				{
					int corner = j * side + i;
					vertices.Add(new Vector3(i, water ? waterLevel : heights[corner] * levelHeight, j));
					uvs.Add(new Vector2((float)biomes[corner], 0f));
				}
			}
			triangles.Clear();
			for (int j = 0; j < side - 1; j++)
			{
				for (int i = 0; i < side - 1; i++)
				{
					int c00 = j * side + i;
					int c10 = c00 + 1;
					int c01 = c00 + side;
					int c11 = c01 + 1;
					if (water && !IsUnderWater(heights, levelHeight, waterLevel, c00, c10, c01, c11))
					{
						continue;
					}
					triangles.Add(c00);
					triangles.Add(c01);
					triangles.Add(c11);
					triangles.Add(c11);
					triangles.Add(c10);
					triangles.Add(c00);
				}
			}
			Mesh mesh = new Mesh();
			mesh.SetVertices(vertices);
			mesh.SetUVs(0, uvs);
			mesh.SetTriangles(triangles, 0);
			mesh.RecalculateBounds();
			return mesh;
		}

		private static bool IsUnderWater(byte[] heights, float levelHeight, float waterLevel, int c00, int c10, int c01, int c11)
		{
			return heights[c00] * levelHeight < waterLevel || heights[c10] * levelHeight < waterLevel || heights[c01] * levelHeight < waterLevel || heights[c11] * levelHeight < waterLevel;
		}
	}
}
