using TMPro;
using UnityEngine.UI;

namespace BelnoTor
{
	/// <summary>
	/// A toggle button that opens and closes an option's own view; its value is whether it is on.
	/// </summary>
	public class ActionOptionUI : OptionUI
	{
		public Toggle toggle;

		public TextMeshProUGUI buttonText;

		private void Awake()
		{
			toggle.onValueChanged.AddListener(_ => SyncUIToLogic());
		}

		public void SetButtonText(string text)
		{
			buttonText.text = text;
		}

		public void SetToggleGroup(ToggleGroup group)
		{
			toggle.group = group;
		}

		protected override void SetUIValue(object value)
		{
			toggle.isOn = (bool)value;
		}

		protected override object GetUIValue()
		{
			return toggle.isOn;
		}
	}
}
