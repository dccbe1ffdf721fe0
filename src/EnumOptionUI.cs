using System.Linq;
using TMPro;

namespace BelnoTor
{
	/// <summary>
	/// An option picked from named values in a dropdown; its value is the selected index.
	/// </summary>
	public class EnumOptionUI : OptionUI
	{
		public TMP_Dropdown selectionControl;

		private void Awake()
		{
			selectionControl.onValueChanged.AddListener(_ => SyncUIToLogic());
		}

		/// <summary>
		/// Replaces the dropdown's entries, then selects the stored index again.
		/// </summary>
		public void SetEnumValues(string[] values)
		{
			selectionControl.ClearOptions();
			selectionControl.AddOptions(values.ToList());
			SyncLogicToUI();
		}

		public int GetValue()
		{
			return selectionControl.value;
		}

		protected override void SetUIValue(object value)
		{
			selectionControl.value = (int)value;
		}

		protected override object GetUIValue()
		{
			return selectionControl.value;
		}
	}
}
