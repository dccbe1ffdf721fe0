// Stands in for the Unity engine's BaseRaycaster: what lets the pointer hit the UI objects beneath it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		/// <summary>
		/// Adds what the pointer is over (the event system's pointerOverGameObject; no ray is cast here). A
		/// subclass may take hits out again.
		/// </summary>
		public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			GameObject over = EventSystem.current != null ? EventSystem.current.pointerOverGameObject : null;
			if (over != null)
				resultAppendList.Add(new RaycastResult { gameObject = over });
		}

		/// <summary>True when an active raycaster on the object or above it hits it.</summary>
		internal static bool CanHit(GameObject target)
		{
			var results = new List<RaycastResult>();
			foreach (BaseRaycaster raycaster in target.GetComponentsInParent<BaseRaycaster>())
			{
				if (raycaster.IsActive())
				{
					raycaster.Raycast(new PointerEventData(EventSystem.current), results);
					if (results.Exists(result => result.gameObject == target))
						return true;
				}
			}
			return false;
		}
	}
}
