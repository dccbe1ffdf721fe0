using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tile queries and tile surface geometry on the terrain.
	/// </summary>
	public static class TerrainHelper
	{
		/// <summary>
		/// The valid tiles whose distance to (x, y) is at most radius.
		/// </summary>
		public static int[] GetTilesInRadius(int x, int y, int radius)
		{
			var tiles = new List<int>();
			int radiusSq = radius * radius;
			for (int ty = y - radius; ty <= y + radius; ty++)
			{
				for (int tx = x - radius; tx <= x + radius; tx++)
				{
					if (Tile.IsValid(tx, ty) && Tile.DistanceSq(x, y, tx, ty) <= radiusSq)
					{
						tiles.Add(Tile.GetIndex(tx, ty));
					}
				}
			}

			return tiles.ToArray();
		}

		/// <summary>
		/// Appends the two triangles of the tile's surface: its corners at their terrain heights,
		/// facing up, with the tile's unit square as texture coordinates.
		/// </summary>
		public static void GenerateTileFaces(int x, int y, List<Vector3> verts, List<Vector3> normals, List<Vector2> uvs, List<int> indices)
		{
			int tile = Tile.GetIndex(x, y);
			World.Height.GetCorners(tile, out byte h00, out byte h10, out byte h01, out byte h11);
			float level = World.Height.levelHeight;
			int first = verts.Count;

			verts.Add(new Vector3(x - 0.5f, h00 * level, y - 0.5f));
			verts.Add(new Vector3(x + 0.5f, h10 * level, y - 0.5f));
			verts.Add(new Vector3(x - 0.5f, h01 * level, y + 0.5f));
			verts.Add(new Vector3(x + 0.5f, h11 * level, y + 0.5f));

			uvs.Add(new Vector2(0f, 0f));
			uvs.Add(new Vector2(1f, 0f));
			uvs.Add(new Vector2(0f, 1f));
			uvs.Add(new Vector2(1f, 1f));

			for (int i = 0; i < 4; i++)
			{
				normals.Add(Vector3.up);
			}

			indices.Add(first);
			indices.Add(first + 2);
			indices.Add(first + 1);
			indices.Add(first + 1);
			indices.Add(first + 2);
			indices.Add(first + 3);
		}
	
		/// <summary>
		/// Appends the tile's surface to the generator, raised by verticalOffset.
		/// </summary>
		public static void GenerateTileFaces(int x, int y, float verticalOffset, ProceduralMeshGenerator generator)
		{
			int first = generator.vertices.Count;
			GenerateTileFaces(x, y, generator.vertices, generator.normals, generator.uvs, generator.indices);
			for (int i = first; i < generator.vertices.Count; i++)
			{
				Vector3 vertex = generator.vertices[i];
				vertex.y += verticalOffset;
				generator.vertices[i] = vertex;
			}
		}
	}
}
