/*
 * Info panel for contract auctions. Initialize must run first to bind the reward, and the price
 * fields read 0 when the contract is not a delivery contract.
 */
using UnityEngine;

namespace BelnoTor
{
	public class ContractsAuctionInfoUI : AuctionInfoUI
	{
		private Auction _auction;

		private ContractAuctionReward _reward;

		private Contract contract => _reward.contract;

		private DeliveryContract deliveryContract => _reward.contract as DeliveryContract;

		public string descriptionString { get; private set; }

		public string productAmountString => $"{contract.amount} {contract.product.productName}";

		/// <summary>
		/// priceChange is a fraction shown as a percentage, e.g. 0.15 shows 15%.
		/// </summary>
		public string productPrice => $" {(deliveryContract?.priceChange ?? 0f) * 100f}% ({Currency.ToString(deliveryContract?.price ?? 0f, CurrencyFormat.AUTO)})";

		/// <summary>
		/// Total payout rounded down: a price of 2.5 for 7 units gives 17.
		/// </summary>
		public string reward => Currency.ToString(Mathf.FloorToInt((deliveryContract?.price ?? 0f) * contract.amount), CurrencyFormat.AUTO) ?? "";

		public SVGImporter.SVGAsset icon => contract.product.svgIcon;

		public string location => contract.issuer.actorName;

		public string completionDate => ManagerBehaviour<TimeManager>.instance.today.AddDays(deliveryContract?.remainingDays ?? 0).ToUiString();

		public override void Initialize(Auction auction)
		{
			_auction = auction;
			_reward = auction.reward as ContractAuctionReward;
			descriptionString = _reward.contract.ToString();
		}
	}
}
