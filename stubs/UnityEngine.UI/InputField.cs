// Stands in for the Unity engine's UI InputField: an editable text.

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
	}
}
