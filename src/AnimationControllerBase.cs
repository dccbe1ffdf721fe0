/*
 * Gathers the animation components on an object into a list and switches each to manual start with
 * no stop action, so that the controller alone drives them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public abstract class AnimationControllerBase : MonoBehaviour
	{
		public void FindComponents(GameObject obj, List<AnimationComponent> componentsOut)
		{
			if (obj)
			{
				obj.GetComponents(componentsOut);
			}
			foreach (AnimationComponent animationComponent in componentsOut)
			{
				animationComponent.startType = AnimationComponent.StartType.Manual;
				animationComponent.stopAction = AnimationComponent.StopActionType.None;
			}
		}
	}
}
