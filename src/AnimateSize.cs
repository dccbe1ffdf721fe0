/*
 * Tweens a RectTransform between a closed and an opened size. A progress value runs from 0
 * (closed) to 1 (opened), and each frame the curve maps it to a fraction of the size difference,
 * which is added to ClosedSize. Open and Close only set the target, and Update walks toward it.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
	public class AnimateSize : MonoBehaviour
	{
		public RectTransform Target;

		public float TweenSpeed;

		public Vector2 ClosedSize;

		public Vector2 OpenedSize;

		public AnimationCurve Curve;

		public bool StartClosed;

		private float _currentValue;

		private float _targetValue;

		private Vector2 _diff;

		private Vector2 _change;

		private void OnEnable()
		{
			_currentValue = 1f;
			_targetValue = 1f;
			if (StartClosed)
			{
				Target.sizeDelta = ClosedSize;
				_currentValue = 0f;
				_targetValue = 0f;
			}
			else
			{
				Target.sizeDelta = OpenedSize;
			}
		}

		[ContextMenu("Open")]
		public void Open(bool forceFromStart = false)
		{
			if (forceFromStart)
			{
				_currentValue = 0f;
			}
			_targetValue = 1f;
			base.enabled = true;
		}

		[ContextMenu("Close")]
		public void Close(bool forceFromStart = false)
		{
			if (forceFromStart)
			{
				_currentValue = 1f;
			}
			_targetValue = 0f;
			base.enabled = true;
		}

		private void Update()
		{
			if (!(System.Math.Abs(_currentValue - _targetValue) < float.Epsilon))
			{
				_diff = OpenedSize - ClosedSize;
				int direction = ((_targetValue >= _currentValue) ? 1 : (-1));
				// Dividing by timeScale cancels time scaling, so TweenSpeed is the seconds for a
				// full run: TweenSpeed 0.5 with 0.02 s frames at scale 1 gives steps of 0.04, or
				// 25 frames. At scale zero a fixed 1/60 per frame is used instead.
				float step = Time.deltaTime / TweenSpeed / Time.timeScale;
				if (System.Math.Abs(Time.timeScale) < float.Epsilon)
				{
					step = 0.016666668f;
				}
				step *= direction;
				// Clamping lets the value land exactly on 0 or 1, which the epsilon check above
				// needs in order to stop.
				_currentValue = Mathf.Clamp(_currentValue + step, 0f, 1f);
				_change.x = Curve.Evaluate(_currentValue) * _diff.x;
				_change.y = Curve.Evaluate(_currentValue) * _diff.y;
				Target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ClosedSize.x + _change.x);
				Target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ClosedSize.y + _change.y);
			}
		}
	}
}
