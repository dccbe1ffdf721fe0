/*
 * Computes distances between integer grid points. For example, (0,0) to (3,4) gives 25 squared and
 * 5 plain, and the squared form avoids the square root.
 */
using UnityEngine;

namespace BelnoTor
{
	public static class DistanceMetrics
	{
		public static float EuclideanSquared(Int2 p1, Int2 p2)
		{
			int dx = p1.x - p2.x;
			int dy = p1.y - p2.y;
			return dx * dx + dy * dy;
		}

		public static float Euclidean(Int2 p1, Int2 p2)
		{
			return Mathf.Sqrt(EuclideanSquared(p1, p2));
		}
	}
}
