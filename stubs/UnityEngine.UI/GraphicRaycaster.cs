// Stands in for the Unity engine's GraphicRaycaster: lets the pointer hit the UI under its canvas while active.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : BaseRaycaster
	{
	}
}
