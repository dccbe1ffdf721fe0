using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelnoTor
{
	/// <summary>
	/// One row of an options screen: reads its value from the logic through a getter and writes
	/// the value chosen in its control back through a setter. While the pointer is over the row,
	/// the description panel shows the row's description.
	/// </summary>
	public abstract class OptionUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public TextMeshProUGUI label;

		private Func<object> _getter;
		private Action<object> _setter;

		public OptionDescriptionModel description { get; set; }

		public OptionDescription descriptionPanel { get; set; }

		public void Initialize(Func<object> getter, Action<object> setter, string optionName)
		{
			_getter = getter;
			_setter = setter;
			if (label)
			{
				label.text = optionName;
			}
			SyncLogicToUI();
		}

		public void SyncLogicToUI()
		{
			if (_getter != null)
			{
				SetUIValue(_getter());
			}
		}

		public void SyncUIToLogic()
		{
			_setter?.Invoke(GetUIValue());
		}

		protected abstract void SetUIValue(object value);

		protected abstract object GetUIValue();

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (descriptionPanel)
			{
				descriptionPanel.ShowDescription(description);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (descriptionPanel)
			{
				descriptionPanel.ShowDescription(null);
			}
		}
	}
}
