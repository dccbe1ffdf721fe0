// Stands in for the Unity engine's Selectable: a UI control the player can use while it is interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField]
		private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>Interactable itself and not held off by a CanvasGroup above it, as in the engine.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
			{
				if (group.enabled && !group.interactable)
					return false;
				if (group.enabled && group.ignoreParentGroups)
					break;
			}
			return true;
		}

		/// <summary>Whether a pointer event should work the control: left button, active and interactable.</summary>
		protected bool AcceptsClick(PointerEventData eventData)
		{
			return eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable();
		}
	}
}
