// Stands in for the Unity engine's RectTransform: a UI transform with anchors, pivot and size.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// This is a plain stored value: nothing in this class ties it to the local position,
		/// whereas in Unity setting anchoredPosition moves the transform.
		/// </summary>
		public Vector2 anchoredPosition { get; set; } = Vector2.zero;

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}

		private Vector2 ParentSize
		{
			get
			{
				RectTransform parentRect = parent as RectTransform;
				return parentRect == null ? Vector2.zero : parentRect.rect.size;
			}
		}

		/// <summary>The rectangle in local space, from the anchors within the parent's rectangle and the size delta.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ParentSize);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 delta = sizeDelta;
			delta[i] = size - ParentSize[i] * (anchorMax[i] - anchorMin[i]);
			sizeDelta = delta;
		}
	}
}
