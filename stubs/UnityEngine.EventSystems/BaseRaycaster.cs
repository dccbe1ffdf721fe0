// Stands in for the Unity engine's BaseRaycaster: what lets the pointer hit the UI objects beneath it.
namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		/// <summary>True when an active raycaster on the object or above it lets the pointer hit it.</summary>
		internal static bool CanHit(GameObject target)
		{
			foreach (BaseRaycaster raycaster in target.GetComponentsInParent<BaseRaycaster>())
			{
				if (raycaster.IsActive())
					return true;
			}
			return false;
		}
	}
}
