/*
 * Each frame, sets the graphic's alpha to the curve evaluated at unscaled game time, keeping the
 * colour's RGB that was read once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	public class AnimateAlpha : MonoBehaviour
	{
		[SerializeField]
		private AnimationCurve alphaCurve;

		[SerializeField]
		private Graphic graphic;

		private Color color;

		private void Start()
		{
			color = graphic.color;
		}

		private void Update()
		{
			color.a = alphaCurve.Evaluate(Time.unscaledTime);
			graphic.color = color;
		}
	}
}
