// Stands in for TextMesh Pro's TMP_Dropdown: a list of options with the selected index.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData()
			{
			}

			public OptionData(string text)
			{
				this.text = text;
			}

			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField]
		private List<OptionData> m_Options = new List<OptionData>();

		[SerializeField]
		private int m_Value;

		public DropdownEvent onValueChanged = new DropdownEvent();

		public List<OptionData> options
		{
			get { return m_Options; }
			set
			{
				m_Options = value ?? new List<OptionData>();
				Set(m_Value, true);
			}
		}

		/// <summary>The selected index, kept within the options (0 when there are none).</summary>
		public int value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}

		public void SetValueWithoutNotify(int input)
		{
			Set(input, false);
		}

		public void AddOptions(List<string> optionTexts)
		{
			foreach (string optionText in optionTexts)
				m_Options.Add(new OptionData(optionText));
			Set(m_Value, true);
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			// Unlike TMP_Dropdown, which resets the index without a callback, this stub raises
			// onValueChanged here whenever the index was not already 0.
			Set(0, true);
		}

		private void Set(int input, bool sendCallback)
		{
			int newValue = Mathf.Clamp(input, 0, Math.Max(0, m_Options.Count - 1));
			if (newValue == m_Value)
				return;
			m_Value = newValue;
			if (sendCallback)
				onValueChanged.Invoke(m_Value);
		}
	}
}
