using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	/// <summary>
	/// A modal message with one or two buttons; a button closes the dialog and runs its callback.
	/// Without a second option text only the first button shows.
	/// </summary>
	public class EasyDialog : MonoBehaviour
	{
		public TextMeshProUGUI titleText;
		public TextMeshProUGUI bodyText;
		public Button option1Button;
		public TextMeshProUGUI option1Text;
		public Button option2Button;
		public TextMeshProUGUI option2Text;

		private Action _option1Callback;
		private Action _option2Callback;

		private void Awake()
		{
			option1Button.onClick.AddListener(ChooseOption1);
			option2Button.onClick.AddListener(ChooseOption2);
		}

		public void Open(string title, string body, string option1, string option2 = null, Action option1Callback = null, Action option2Callback = null)
		{
			titleText.text = title;
			bodyText.text = body;
			option1Text.text = option1;
			option2Text.text = option2;
			option2Button.gameObject.SetActive(!string.IsNullOrEmpty(option2));
			_option1Callback = option1Callback;
			_option2Callback = option2Callback;
			gameObject.SetActive(true);
		}

		public void ChooseOption1()
		{
			Close(_option1Callback);
		}

		public void ChooseOption2()
		{
			Close(_option2Callback);
		}

		private void Close(Action callback)
		{
			_option1Callback = null;
			_option2Callback = null;
			gameObject.SetActive(false);
			callback?.Invoke();
		}
	}
}
