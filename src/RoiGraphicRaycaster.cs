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
	}
}
