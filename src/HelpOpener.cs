/*
 * UI hook that opens a fixed help entry on request, and deactivates its own object when the
 * difficulty hides help buttons.
 */
using UnityEngine;

namespace BelnoTor
{
	public class HelpOpener : MonoBehaviour
	{
		private void Awake()
		{
			if (!ManagerBehaviour<GameParametersManager>.instance.difficulty.showHelpButtons)
			{
				base.gameObject.SetActive(false);
			}
		}

		public void OpenHelp()
		{
			if (this.help)
			{
				// Show skips the dismissal checks, so the entry opens even if it was dismissed.
				ManagerBehaviour<HelpManager>.instance.Show(this.help, null);
			}
		}

		[GameDataObjectProperty(typeof(HelpInfo))]
		public HelpInfo help;
	}
}
