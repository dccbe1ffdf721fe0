/*
 * Confirmation popup for selling buildings. Activate takes over the list and shows the popup, Yes
 * demolishes the buildings for the local player, and hiding by any path returns the list to
 * ListPool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	public class SellCompanyBuildingsConfirmation : MonoBehaviour
	{
		public Button yesButton;

		private List<Building> _buildingsToSell;

		public void Activate(List<Building> buildingsToSell)
		{
			if (buildingsToSell != null)
			{
				Debug.Log("Proposing to sell " + buildingsToSell.Count + " buildings");
			}
			else
			{
				Debug.Log("Proposing to sell NULL buildings");
			}
			_buildingsToSell = buildingsToSell;
			base.gameObject.SetActive(true);
		}

		private void OnDisable()
		{
			if (_buildingsToSell != null)
			{
				ListPool<Building>.Return(_buildingsToSell);
				_buildingsToSell = null;
			}
		}

		private void Awake()
		{
			yesButton.onClick.AddListener(OnYesClicked);
		}

		private void OnYesClicked()
		{
			if (_buildingsToSell != null)
			{
				List<IDemolishable> list = ListPool<IDemolishable>.Get();
				// The buildings are copied into a pooled IDemolishable list, which is returned
				// right after the call.
				list.AddRange(_buildingsToSell);
				Demolish.All(list, Player.localPlayer);
				ListPool<IDemolishable>.Return(list);
			}
			base.gameObject.SetActive(false);
		}
	}
}
