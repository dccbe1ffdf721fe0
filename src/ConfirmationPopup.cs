using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Asks the player to confirm a costly action over the place it concerns; popupClosed tells
	/// whether it was confirmed.
	/// </summary>
	public class ConfirmationPopup : MonoBehaviour
	{
		public bool visible { get; private set; }

		/// <summary>
		/// Who opened the popup.
		/// </summary>
		public object context { get; private set; }

		public Vector3 targetWorldPosition { get; private set; }

		public int refundAmount { get; private set; }

		public event Action<bool> popupClosed;

		public void Show(object context, Vector3 targetWorldPosition, int refundAmount)
		{
			this.context = context;
			this.targetWorldPosition = targetWorldPosition;
			this.refundAmount = refundAmount;
			this.visible = true;
			base.gameObject.SetActive(true);
		}

		public void Confirm()
		{
			this.Close(true);
		}

		public void Cancel()
		{
			this.Close(false);
		}

		private void Close(bool confirmed)
		{
			this.visible = false;
			base.gameObject.SetActive(false);
			this.popupClosed?.Invoke(confirmed);
			this.context = null;
		}
	}
}
