using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The tooltips of the game's panels.
	/// </summary>
	public class TooltipManager : ManagerBehaviour<TooltipManager>
	{
		/// <summary>
		/// Tooltip with the details of a product, shown over product icons.
		/// </summary>
		public GameObject productTooltip;

		public void CloseProductTooltip()
		{
			if (productTooltip)
			{
				productTooltip.SetActive(false);
			}
		}
	}
}
