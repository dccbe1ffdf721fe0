// Stand-in for UnityEngine.Graphics, GL and Gizmos: nothing is drawn; a clear really fills the active render texture and gizmo state is held.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Graphics
	{
		/// <summary>Queues a mesh for drawing this frame in the engine; nothing is drawn here.</summary>
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
		{
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
		{
		}

		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices, MaterialPropertyBlock properties)
		{
		}
	}

	public static class GL
	{
		/// <summary>Clears the active render texture; with clearColor its pixels become backgroundColor.</summary>
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			if (clearColor && RenderTexture.active != null)
				RenderTexture.active.Fill(backgroundColor);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		/// <summary>Gizmos are editor drawings; nothing is drawn here.</summary>
		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
