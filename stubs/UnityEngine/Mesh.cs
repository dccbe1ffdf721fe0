// Stand-in for UnityEngine.Mesh and MeshTopology: geometry held as set, with real bounds and normals computation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		LineStrip = 4,
		Points = 5
	}

	public sealed class Mesh : Object
	{
		[Serializable]
		private sealed class SubMesh
		{
			public int[] indices = new int[0];
			public MeshTopology topology;
		}

		[Serializable]
		private sealed class UvChannel
		{
			public int channel;
			public Vector2[] values = new Vector2[0];
		}

		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Color[] m_Colors = new Color[0];
		private List<UvChannel> m_Uvs = new List<UvChannel>();
		private List<SubMesh> m_SubMeshes = new List<SubMesh>();

		/// <summary>The mesh filter that made this mesh as its own copy (MeshFilter.mesh), if any.</summary>
		internal MeshFilter owner;

		public Bounds bounds { get; set; }

		public bool isDynamic { get; private set; }

		public int subMeshCount
		{
			get => m_SubMeshes.Count;
			set
			{
				while (m_SubMeshes.Count < value)
					m_SubMeshes.Add(new SubMesh());
				if (m_SubMeshes.Count > value)
					m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
			}
		}

		public Vector3[] vertices
		{
			get => (Vector3[])m_Vertices.Clone();
			set
			{
				m_Vertices = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		/// <summary>All triangle-list indices of all sub-meshes.</summary>
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (SubMesh s in m_SubMeshes)
					if (s.topology == MeshTopology.Triangles)
						all.AddRange(s.indices);
				return all.ToArray();
			}
			set
			{
				subMeshCount = 1;
				SetIndices(value, MeshTopology.Triangles, 0);
			}
		}

		/// <summary>A separate mesh with the same geometry.</summary>
		internal static Mesh Copy(Mesh source)
		{
			Mesh copy = new Mesh { name = source.name + " Instance" };
			copy.m_Vertices = (Vector3[])source.m_Vertices.Clone();
			copy.m_Normals = (Vector3[])source.m_Normals.Clone();
			copy.m_Colors = (Color[])source.m_Colors.Clone();
			foreach (UvChannel c in source.m_Uvs)
				copy.m_Uvs.Add(new UvChannel { channel = c.channel, values = (Vector2[])c.values.Clone() });
			foreach (SubMesh s in source.m_SubMeshes)
				copy.m_SubMeshes.Add(new SubMesh { indices = (int[])s.indices.Clone(), topology = s.topology });
			copy.bounds = source.bounds;
			copy.isDynamic = source.isDynamic;
			return copy;
		}

		public void MarkDynamic() => isDynamic = true;

		/// <summary>Sends the geometry to the graphics card in the engine; here it stays readable.</summary>
		public void UploadMeshData(bool markNoLongerReadable)
		{
		}

		public void Clear() => Clear(true);

		/// <summary>
		/// keepVertexLayout is ignored, since this stub keeps no vertex layout.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Colors = new Color[0];
			m_Uvs.Clear();
			m_SubMeshes.Clear();
			bounds = new Bounds();
		}

		public void SetVertices(List<Vector3> inVertices)
		{
			m_Vertices = inVertices.ToArray();
			RecalculateBounds();
		}

		public void SetNormals(List<Vector3> inNormals) => m_Normals = inNormals.ToArray();

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			m_Uvs.RemoveAll(u => u.channel == channel);
			m_Uvs.Add(new UvChannel { channel = channel, values = uvs.ToArray() });
		}

		public void SetTriangles(List<int> triangles, int submesh) => SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh);

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			foreach (int index in indices)
				if (index < 0 || index >= m_Vertices.Length)
					throw new ArgumentException("Mesh.SetIndices: some indices are referencing out of bounds vertices.");
			// Grows subMeshCount to take an index past the end, unlike Unity, which rejects a
			// sub-mesh index at or past subMeshCount with an error.
			if (submesh >= subMeshCount)
				subMeshCount = submesh + 1;
			m_SubMeshes[submesh] = new SubMesh { indices = (int[])indices.Clone(), topology = topology };
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			bounds = b;
		}

		/// <summary>Vertex normals as the normalized sum of the normals of the triangles that use each vertex.</summary>
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[m_Vertices.Length];
			foreach (SubMesh s in m_SubMeshes)
			{
				if (s.topology != MeshTopology.Triangles)
					continue;
				int[] idx = s.indices;
				for (int i = 0; i + 2 < idx.Length; i += 3)
				{
					Vector3 a = m_Vertices[idx[i]], b = m_Vertices[idx[i + 1]], c = m_Vertices[idx[i + 2]];
					Vector3 n = Vector3.Cross(b - a, c - a).normalized;
					sums[idx[i]] += n;
					sums[idx[i + 1]] += n;
					sums[idx[i + 2]] += n;
				}
			}
			for (int i = 0; i < sums.Length; i++)
				sums[i] = sums[i].normalized;
			m_Normals = sums;
		}
	}
}
