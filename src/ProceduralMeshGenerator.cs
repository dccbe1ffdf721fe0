using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Collects vertices and triangles (e.g. tile faces from TerrainHelper) and makes a mesh of them.
	/// </summary>
	public class ProceduralMeshGenerator
	{
		public readonly List<Vector3> vertices = new List<Vector3>();

		public readonly List<Vector3> normals = new List<Vector3>();

		public readonly List<Vector2> uvs = new List<Vector2>();

		public readonly List<int> indices = new List<int>();

		public Mesh CreateMesh()
		{
			Mesh mesh = new Mesh();
			mesh.SetVertices(this.vertices);
			mesh.SetNormals(this.normals);
			mesh.SetUVs(0, this.uvs);
			mesh.SetTriangles(this.indices, 0);
			mesh.RecalculateBounds();
			return mesh;
		}
	}
}
