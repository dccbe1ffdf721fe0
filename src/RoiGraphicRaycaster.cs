using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BelnoTor
{
	public class RoiGraphicRaycaster : GraphicRaycaster
	{
		/// <summary>
		/// One global switch: while true, every raycaster of this type ignores UI input.
		/// </summary>
		public static bool disableInput { get; set; }
		public override bool IsActive()
		{
			return base.IsActive() && !disableInput;
		}

		/// <summary>
		/// While a tutorial runs, what its step doesn't let the player use is not hit.
		/// </summary>
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			base.Raycast(eventData, resultAppendList);
			resultAppendList.RemoveAll(result => !ManagerBehaviour<TutorialManager>.instance.CanInteractWith(result.gameObject));
		}
	}
}
