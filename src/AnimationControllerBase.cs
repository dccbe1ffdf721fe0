using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public abstract class AnimationControllerBase : MonoBehaviour
	{
		/// <summary>
		/// Filled components are forced to Manual start with no stop action, so only the controller
		/// plays them and they never disable themselves.
		/// </summary>
		public void FindComponents(GameObject obj, List<AnimationComponent> componentsOut)
		{
			if (obj)
			{
				obj.GetComponents(componentsOut);
			}
			foreach (AnimationComponent item in componentsOut)
			{
				item.startType = AnimationComponent.StartType.Manual;
				item.stopAction = AnimationComponent.StopActionType.None;
			}
		}
	}
}
