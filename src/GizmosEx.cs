using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Gizmo shapes that Gizmos lacks.
	/// </summary>
	public static class GizmosEx
	{
		/// <summary>
		/// A line from pos along direction with a head of two strokes at its tip, each
		/// arrowHeadLength long and arrowHeadAngle degrees off the line.
		/// </summary>
		public static void Arrow(Vector3 pos, Vector3 direction, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20f)
		{
			Vector3 tip = pos + direction;
			Gizmos.DrawLine(pos, tip);
			if (direction.sqrMagnitude < 1E-08f)
			{
				return;
			}

			Vector3 side = Vector3.Cross(direction, Vector3.up);
			if (side.sqrMagnitude < 1E-08f)
			{
				side = Vector3.right;
			}

			Vector3 back = -direction.normalized * arrowHeadLength;
			Gizmos.DrawLine(tip, tip + Quaternion.AngleAxis(arrowHeadAngle, side) * back);
			Gizmos.DrawLine(tip, tip + Quaternion.AngleAxis(-arrowHeadAngle, side) * back);
		}
	}
}
