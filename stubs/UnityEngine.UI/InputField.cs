// Stands in for the Unity engine's UI InputField: an editable text that has focus while selected.

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[SerializeField]
		private string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		/// <summary>True while the field is the selected UI object and can be typed in.</summary>
		public bool isFocused => HasFocus();
	}
}
