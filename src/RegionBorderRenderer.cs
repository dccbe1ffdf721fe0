/*
 * Draws one region border as a LineRenderer line. Initialize turns each vertex index into a
 * position at a tile corner, raised above terrain or water. It then shifts each point sideways by
 * half the line width and hands the points to the renderer. UpdateHeights later walks the stored
 * border again to refresh only the heights, so the border must keep its vertex order between the
 * two calls.
 */
using UnityEngine;

namespace BelnoTor
{
	public class RegionBorderRenderer : MonoBehaviour
	{
		[SerializeField] private LineRenderer renderer;

		private RegionBorder border;

		[SerializeField] private float heightOffset;

		public void Initialize(RegionBorder border)
		{
			this.border = border;

			Vector3[] positions = new Vector3[border.vertexCount];
			int index = 0;
			foreach (int vertex in border)
			{
				positions[index++] = GetVertexPosition(vertex);
			}

			positions = InsetPositions(positions, renderer.widthMultiplier / 2f);

			// Zero corner vertices keep the line's corners sharp.
			renderer.numCornerVertices = 0;
			renderer.positionCount = positions.Length;
			renderer.SetPositions(positions);
		}

		public void SetColor(Color color)
		{
			renderer.startColor = color;
			renderer.endColor = color;
		}

		public void UpdateHeights()
		{
			Vector3[] currentPositions = new Vector3[renderer.positionCount];
			renderer.GetPositions(currentPositions);

			int index = 0;
			foreach (int vertex in border)
			{
				Vector3 position = currentPositions[index];
				GetCoordinates(vertex, out int x, out int y);
				// Only y changes, so x and z keep the inset from Initialize.
				position.y = GetHeight(x, y) + heightOffset;
				currentPositions[index] = position;
				index++;
			}

			renderer.SetPositions(currentPositions);
		}

		private Vector3 GetVertexPosition(int vertex)
		{
			GetCoordinates(vertex, out int x, out int z);
			// A vertex is placed half a unit below its x and z. For example, vertex (3, 4) lands
			// at (2.5, height, 3.5).
			return new Vector3(x - 0.5f, GetHeight(x, z) + heightOffset, z - 0.5f);
		}

		private float GetHeight(int x, int z)
		{
			// We offset the height by a small constant amount so that it doesn't clip through the mesh
			int tile = z * World.Size + x;
			// The height is the higher of the tile's terrain and the water level plus half a
			// height level, so the line stays above water.
			return 0.02f + Mathf.Max(World.Height.GetHeightFloatTile(tile),
				World.Water.waterLevel + World.Height.levelHeight / 2f);
		}
		
		private void GetCoordinates(int vertex, out int x, out int y)
		{
			x = vertex % (World.Size + 1);
			y = vertex / (World.Size + 1);
		}

		private Vector3[] InsetPositions(Vector3[] positions, float amount)
		{
			Vector3[] returns = new Vector3[positions.Length];
			for (int i = 0; i < positions.Length; i++)
			{
				// End points wrap: the first uses the second-to-last point and the last uses the
				// second. This treats the line as a closed loop whose last point repeats the
				// first, and it needs at least two points.
				Vector3 previous = (i > 0) ? positions[i - 1] : positions[positions.Length - 2];
				Vector3 next = (i < positions.Length - 1) ? positions[i + 1] : positions[1];
				Vector3 delta = next - previous;
				// Perpindicular vector in 2D
				Vector3 inset = new Vector3(delta.z, 0f, -delta.x);
				if (!Mathf.Approximately(inset.x, 0f))
				{
					inset.x = Mathf.Sign(inset.x);
				}

				if (!Mathf.Approximately(inset.z, 0f))
				{
					inset.z = Mathf.Sign(inset.z);
				}

				inset *= amount;
				returns[i] = positions[i] + inset;
			}

			return returns;
		}
	}
}
