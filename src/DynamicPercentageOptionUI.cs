using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	/// <summary>
	/// A factor picked on a slider in fixed steps and shown as a percentage, e.g. 1.25 as "125%".
	/// </summary>
	public class DynamicPercentageOptionUI : OptionUI
	{
		public Slider slider;

		public TextMeshProUGUI valueText;

		private float _step;

		private void Awake()
		{
			slider.onValueChanged.AddListener(_ => SyncUIToLogic());
		}

		public void SetSliderProps(float min, float max, float step)
		{
			slider.minValue = min;
			slider.maxValue = max;
			_step = step;
		}

		protected override void SetUIValue(object value)
		{
			slider.value = (float)value;
			ShowValue();
		}

		/// <summary>
		/// The slider's value rounded to the nearest step.
		/// </summary>
		protected override object GetUIValue()
		{
			ShowValue();
			return Stepped(slider.value);
		}

		private float Stepped(float value)
		{
			return _step > 0f ? Mathf.Round(value / _step) * _step : value;
		}

		private void ShowValue()
		{
			if (valueText)
			{
				valueText.text = $"{Stepped(slider.value) * 100f:0.#}%";
			}
		}
	}
}
