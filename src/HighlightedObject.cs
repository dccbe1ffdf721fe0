using UnityEngine;
using UnityEngine.EventSystems;

namespace BelnoTor
{
	/// <summary>
	/// Marks an object of the world as highlighted while the pointer is over it, showing its
	/// highlight object if it has one.
	/// </summary>
	public class HighlightedObject : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public GameObject highlight;

		public bool isHighlighted { get; private set; }

		public void OnPointerEnter(PointerEventData eventData)
		{
			SetHighlighted(true);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			SetHighlighted(false);
		}

		private void SetHighlighted(bool value)
		{
			isHighlighted = value;
			if (highlight != null)
			{
				highlight.SetActive(value);
			}
		}
	}
}
