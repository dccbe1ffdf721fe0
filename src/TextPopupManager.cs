using System.Collections;
using TMPro;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Shows short texts floating over the world, such as the money a building earned or cost.
	/// </summary>
	public class TextPopupManager : ManagerBehaviour<TextPopupManager>
	{
		public TMP_Text popupPrefab;
		public float lifetime = 1.5f;

		/// <summary>
		/// Shows the text at the position after the delay, for the popup's lifetime.
		/// </summary>
		public void DisplayMessage(Vector3 position, string text, Color color, float delay = 0f)
		{
			StartCoroutine(DisplayMessageRoutine(position, text, color, delay));
		}

		private IEnumerator DisplayMessageRoutine(Vector3 position, string text, Color color, float delay)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}

			TMP_Text popup = Instantiate(popupPrefab, position, Quaternion.identity, transform);
			popup.text = text;
			popup.color = color;
			Destroy(popup.gameObject, lifetime);
		}
	}
}
