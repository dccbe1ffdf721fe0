// Stands in for TextMesh Pro's TMP_InputField: an editable text kept within its character limit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		private string m_Text = string.Empty;

		[SerializeField]
		private int m_CharacterLimit;

		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public SubmitEvent onEndEdit = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		/// <summary>Longest text allowed; 0 means no limit. Lowering it cuts the current text.</summary>
		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				SetText(m_Text, true);
			}
		}

		private void SetText(string input, bool sendCallback)
		{
			string newText = input ?? string.Empty;
			if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit)
				newText = newText.Substring(0, m_CharacterLimit);
			if (newText == m_Text)
				return;
			m_Text = newText;
			if (sendCallback)
				onValueChanged.Invoke(m_Text);
		}
	}
}
