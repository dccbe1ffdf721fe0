using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The economy's panels of the game scene: each is a prefab of data/Economy (its view model and
	/// settings), and its buttons call the view model as the scene's button events do.
	/// </summary>
	public static class EconomyUi
	{
		/// <summary>Rows of offers or loans a panel shows.</summary>
		private const int Rows = 8;

		public static void Build()
		{
			var canvas = new GameObject("EconomyUi");
			BuildLoansPanel(canvas.transform);
		}

		private static T Instantiate<T>(string path, Transform parent) where T : Component
		{
			T prefab = Resources.Load<T>(path);
			if (!prefab)
			{
				throw new System.IO.FileNotFoundException("A panel is missing: " + path);
			}

			T panel = UnityEngine.Object.Instantiate(prefab, parent);
			panel.name = prefab.name;
			return panel;
		}

		/// <summary>A button under the parent that runs the action when clicked.</summary>
		private static Button AddButton(Component parent, string name, Action onClick)
		{
			var button = new GameObject(name).AddComponent<Button>();
			button.transform.SetParent(parent.transform, false);
			button.onClick.AddListener(() => onClick());
			return button;
		}

		/// <summary>Buttons name0..nameN-1 that run the action on the list's item of their row, when there is one.</summary>
		private static void AddRowButtons<T>(Component parent, string name, Func<IList<T>> items, Action<T> onClick)
		{
			for (int row = 0; row < Rows; row++)
			{
				int index = row;
				AddButton(parent, name + row, () =>
				{
					IList<T> list = items();
					if (index < list.Count)
					{
						onClick(list[index]);
					}
				});
			}
		}

		/// <summary>
		/// The loans panel: the player's loans with their repay buttons, and the settlements' offers,
		/// of which one is chosen, adjusted and confirmed.
		/// </summary>
		private static void BuildLoansPanel(Transform canvas)
		{
			LoansPanelUIViewModel loans = Instantiate<LoansPanelUIViewModel>("Economy/LoansPanel", canvas);
			AddRowButtons(loans, "Repay", () => loans.loans, loan => loan.Repay());
			AddButton(loans, "SettlementLoans", loans.ToggleSettlementLoansPanel);
			AddRowButtons(loans, "Offer", () => loans.availableSettlementLoans, loans.BeginTakeLoan);
			AddButton(loans, "MoreAmount", () => loans.selectedLoan.ChangeAmount(10000));
			AddButton(loans, "LessAmount", () => loans.selectedLoan.ChangeAmount(-10000));
			AddButton(loans, "LongerDuration", () => loans.selectedLoan.ChangeDuration(12));
			AddButton(loans, "ShorterDuration", () => loans.selectedLoan.ChangeDuration(-12));
			AddButton(loans, "Confirm", loans.ConfirmTakeLoan);
			AddButton(loans, "Cancel", loans.CancelTakeLoan);
		}
	}
}
