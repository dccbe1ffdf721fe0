using UnityEngine;
using UnityEngine.EventSystems;

namespace BelnoTor
{
	/// <summary>
	/// Shows text in the simple tooltip above this object while the pointer is over it.
	/// </summary>
	public class OpenSimpleTextTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public string text;

		public Vector3 offset = Vector3.up;

		public void OnPointerEnter(PointerEventData eventData)
		{
			SimpleTooltip.OpenTooltip(text, transform, offset);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			SimpleTooltip.CloseTooltip();
		}
	}
}
