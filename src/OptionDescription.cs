using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Panel describing the option under the pointer; with none, it shows the latest default
	/// (e.g. the description of an open expandable option), or hides its texts.
	/// </summary>
	public class OptionDescription : MonoBehaviour
	{
		public TextMeshProUGUI headline;

		public TextMeshProUGUI description;

		private readonly List<OptionDescriptionModel> _defaults = new List<OptionDescriptionModel>();

		public virtual void ShowDescription(OptionDescriptionModel model)
		{
			OptionDescriptionModel shown = model ?? (_defaults.Count > 0 ? _defaults[_defaults.Count - 1] : null);
			SetDescriptionVisibility(shown != null);
			if (shown == null)
			{
				return;
			}
			if (headline)
			{
				headline.text = shown.headline;
			}
			if (description)
			{
				description.text = shown.description;
			}
		}

		public virtual void SetDescriptionVisibility(bool visible)
		{
			if (headline)
			{
				headline.enabled = visible;
			}
			if (description)
			{
				description.enabled = visible;
			}
		}

		public void AddDescriptionDefault(OptionDescriptionModel model)
		{
			_defaults.Add(model);
			ShowDescription(null);
		}

		public void RemoveDescriptionDefault(OptionDescriptionModel model)
		{
			_defaults.Remove(model);
			ShowDescription(null);
		}
	}
}
