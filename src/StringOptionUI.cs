using TMPro;

namespace BelnoTor
{
	/// <summary>
	/// An option typed as text, such as the seed.
	/// </summary>
	public class StringOptionUI : OptionUI
	{
		public TMP_InputField field;

		private void Awake()
		{
			field.onEndEdit.AddListener(_ => SyncUIToLogic());
		}

		protected override void SetUIValue(object value)
		{
			field.text = (string)value;
		}

		protected override object GetUIValue()
		{
			return field.text;
		}
	}
}
