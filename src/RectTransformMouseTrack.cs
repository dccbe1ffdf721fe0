using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// An object that follows the mouse pointer on screen, e.g. to anchor tooltips at it.
	/// </summary>
	public class RectTransformMouseTrack : ManagerBehaviour<RectTransformMouseTrack>
	{
		private void Update()
		{
			base.transform.position = Input.mousePosition;
		}
	}
}
