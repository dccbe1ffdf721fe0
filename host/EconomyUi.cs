using System;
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
		public static void Build()
		{
			var canvas = new GameObject("EconomyUi");
			BuildAuctionPanel(canvas.transform);
			BuildPurchaseOfferWindow(canvas.transform);
			BuildPlayersPanel(canvas.transform);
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

		/// <summary>
		/// The auction panel, hidden until an auction starts: the bid button, the button that hides it
		/// and the one that opens it again.
		/// </summary>
		private static void BuildAuctionPanel(Transform canvas)
		{
			AuctionUIPanel auctions = Instantiate<AuctionUIPanel>("Auctions/AuctionPanel", canvas);
			auctions.panel.SetActive(false);
			AddButton(auctions.panel.transform, "Bid", auctions.MakeBid);
			AddButton(auctions.panel.transform, "Hide", () => auctions.panel.SetActive(false));
			AddButton(auctions, "Open", auctions.Open);
		}

		/// <summary>
		/// The window of a rival's offer for one of the player's regions; beside it, the button that
		/// opens it again, shown while an offer's window is closed.
		/// </summary>
		private static void BuildPurchaseOfferWindow(Transform canvas)
		{
			PermitPurchaseOfferWindowViewModel window = Instantiate<PermitPurchaseOfferWindowViewModel>("Economy/PurchaseOfferWindow", canvas);
			AddButton(window, "Accept", window.AcceptOffer);
			AddButton(window, "Reject", window.RejectOffer);
			AddButton(window, "Close", window.Close);
			// The window stands open while the world gets ready, so that it registers for offers; then
			// it shows only an offer the game holds.
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<WorldReadyEvent>(window, e => window.SetVisiblity(window.hasOffer));
			ActiveBinding shown = canvas.gameObject.AddComponent<ActiveBinding>();
			shown.source = window;
			shown.path = nameof(PermitPurchaseOfferWindowViewModel.hasOfferAndIsClosed);
			shown.target = AddButton(canvas, "OpenOffer", window.Open).gameObject;
			shown.target.SetActive(false);
		}

		/// <summary>
		/// The players panel: the prefab lists each company with its share bundles to buy or sell; the
		/// confirmation that sells the buildings of a company taken over; beside it, the button that
		/// hides and shows it.
		/// </summary>
		private static void BuildPlayersPanel(Transform canvas)
		{
			PlayersInfoUIPanel players = Instantiate<PlayersInfoUIPanel>("Economy/PlayersPanel", canvas);
			SellCompanyBuildingsConfirmation sell = players.sellCompanyBuildingPopup;
			sell.gameObject.SetActive(false);
			AddButton(sell, "No", () => sell.gameObject.SetActive(false));
			AddButton(canvas, "Toggle", players.TogglePanel);
		}
	}

	/// <summary>Shows its target only while the bound value is true, as the scene's data binding does, once the world is ready.</summary>
	public class ActiveBinding : UI.DataBindings.DataBindingLeaf
	{
		public GameObject target;

		protected override void LateUpdate()
		{
			if (ManagerBehaviour<World>.instance.isWorldReady)
			{
				base.LateUpdate();
			}
		}

		protected override void OnValueChanged(object value)
		{
			target.SetActive(true.Equals(value));
		}
	}
}
