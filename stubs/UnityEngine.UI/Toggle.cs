// Stands in for the Unity engine's UI Toggle: an on/off control that raises onValueChanged and may sit in a ToggleGroup.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		private bool m_IsOn;

		[SerializeField]
		private ToggleGroup m_Group;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		/// <summary>Joining a group that allows one toggle on turns this one off if another is already on.</summary>
		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
					m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null)
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn)
						m_Group.NotifyToggleOn(this);
				}
			}
		}

		public void SetIsOnWithoutNotify(bool value)
		{
			Set(value, false);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (AcceptsClick(eventData))
				isOn = !isOn;
		}

		protected virtual void OnEnable()
		{
			if (m_Group != null)
				m_Group.RegisterToggle(this);
		}

		protected virtual void OnDisable()
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
		}

		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			// A group that must keep one toggle on refuses to switch its last one off.
			if (!value && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff && m_Group.IsOnlyToggleOn(this))
				return;
			m_IsOn = value;
			if (value && m_Group != null)
				m_Group.NotifyToggleOn(this, sendCallback);
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}
	}
}
