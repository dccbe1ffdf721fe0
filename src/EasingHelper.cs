/*
 * Maps a normalized time through a quadratic, cubic or sine curve and interpolates between two
 * values with it.
 */
using UnityEngine;

namespace BelnoTor
{
	public static class EasingHelper
	{
		/// <summary>
		/// The value between start and end at time t (0 to 1), shaped by the ease type.
		/// </summary>
		public static float Ease(EaseType type, float start, float end, float t)
		{
			// t is not clamped, so a value outside 0 to 1 extrapolates past start or end.
			return start + (end - start) * Shape(type, t);
		}

		private static float Shape(EaseType type, float t)
		{
			switch (type)
			{
			case EaseType.InQuad:
				return t * t;
			case EaseType.OutQuad:
				return t * (2f - t);
			case EaseType.InOutQuad:
				// The two halves meet at t 0.5 with shape 0.5: 2 * 0.25 = 0.5, and -1 + 3 * 0.5 =
				// 0.5.
				return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case EaseType.InCubic:
				return t * t * t;
			case EaseType.OutCubic:
				float u = t - 1f;
				return u * u * u + 1f;
			case EaseType.InOutCubic:
				return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
			case EaseType.InSine:
				return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EaseType.OutSine:
				return Mathf.Sin(t * Mathf.PI * 0.5f);
			case EaseType.InOutSine:
				return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			// Any type not listed is linear.
			default:
				return t;
			}
		}
	}
}
