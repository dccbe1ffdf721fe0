using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A step that waits for the player to click one of its registered targets; only those targets
	/// can be interacted with while it is active.
	/// </summary>
	[TutorialObjectiveName("Click Game Object")]
	public class ClickGameObjectTutorialObjective : TutorialObjective
	{
		public override bool CanInteractWith(GameObject targetGameObject)
		{
			List<TutorialObjectiveTarget> targets = ListPool<TutorialObjectiveTarget>.Get();
			ManagerBehaviour<TutorialManager>.instance.GetTargets(this, targets);
			bool canInteract = targets.Exists(target => target.gameObject == targetGameObject);
			ListPool<TutorialObjectiveTarget>.Return(targets);
			return canInteract;
		}

		/// <summary>
		/// The clicked game object is the action.
		/// </summary>
		public override bool CheckCompleted(object action)
		{
			GameObject clicked = action as GameObject;
			return clicked && CanInteractWith(clicked);
		}
	}
}
