/*
 * Awake registers the object as the static instance and hides it. OpenTooltip fills in the text,
 * context and offset, then places and shows it; CloseTooltip drops the context and hides it, and
 * both do nothing without an instance. LateUpdate keeps a tooltip that has a context at the
 * context's position plus the offset.
 */
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The one text tooltip of the game, shown next to a context object.
	/// </summary>
	public class SimpleTooltip : MonoBehaviour
	{
		public static SimpleTooltip instance { get; private set; }

		public string text { get; private set; }

		public Transform context { get; private set; }

		public Vector3 offset { get; private set; }

		private void Awake()
		{
			SimpleTooltip.instance = this;
			base.gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			if (SimpleTooltip.instance == this)
			{
				SimpleTooltip.instance = null;
			}
		}

		private void LateUpdate()
		{
			if (this.context != null)
			{
				base.transform.position = this.context.position + this.offset;
			}
		}

		public static void OpenTooltip(string str, Transform context, Vector3 offset = default(Vector3), bool front = true)
		{
			if (SimpleTooltip.instance == null)
			{
				return;
			}
			SimpleTooltip.instance.text = str;
			// With front false the tooltip is placed once and stays there, as LateUpdate follows
			// only a context; the context must still be non-null for the next line.
			SimpleTooltip.instance.context = front ? context : null;
			SimpleTooltip.instance.offset = offset;
			SimpleTooltip.instance.transform.position = context.position + offset;
			SimpleTooltip.instance.gameObject.SetActive(true);
		}

		/// <summary>
		/// Changes the text of the open tooltip.
		/// </summary>
		public void SetText(string str)
		{
			this.text = str;
		}

		public static void CloseTooltip()
		{
			if (SimpleTooltip.instance == null)
			{
				return;
			}
			SimpleTooltip.instance.context = null;
			SimpleTooltip.instance.gameObject.SetActive(false);
		}
	}
}
