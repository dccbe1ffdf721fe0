using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Offers the settlement's delivery contract, one at a time: an amount of a product the town's
	/// shops still take, paid above the market price and due within the generator's duration. An
	/// offer nobody accepts lapses at its due date; accepting hands the contract over; at a day's end
	/// without an offer the next one is made.
	/// </summary>
	[SavegameEntityComponent]
	public class SettlementContractManager : SettlementBehaviour, ISettlementContractsManager
	{
		public ContractGenerator contractGenerator;

		/// <summary>
		/// The auction each offer is put up in; its winner takes the contract on.
		/// </summary>
		[GameDataObjectProperty(typeof(AuctionDefinition))]
		public AuctionDefinition contractAuction;

		/// <summary>
		/// Players a contract offer needs in the game, unless the offer's options let it skip this.
		/// </summary>
		public int minPlayerCount = 2;

		[SavegameSerialized]
		private DeliveryContract _currentContract;

		public Contract currentContract => _currentContract;

		public bool hasContract => _currentContract != null && _currentContract.active;

		private ContractGenerator generator
		{
			get
			{
				if (!contractGenerator)
				{
					List<ContractGenerator> generators = GameData.instance.GetAssets<ContractGenerator>();
					contractGenerator = generators.Count > 0 ? generators[0] : null;
				}
				return contractGenerator;
			}
		}

		public Contract AcceptContract()
		{
			Contract contract = _currentContract;
			_currentContract = null;
			EndAuction(contract);
			return contract;
		}

		public void RejectContract()
		{
			Contract contract = _currentContract;
			contract?.Deprecate();
			_currentContract = null;
			EndAuction(contract);
		}

		/// <summary>
		/// An offer taken or withdrawn outside its auction (in the town centre panel, or lapsed)
		/// ends its running auction without a winner, or takes its waiting one out of the queue. An
		/// auction that is over is ending already, handing the offer to its winner.
		/// </summary>
		private static void EndAuction(Contract contract)
		{
			if (contract == null)
			{
				return;
			}
			AuctionsManager auctions = ManagerBehaviour<AuctionsManager>.instance;
			Auction auction = auctions.currentAuction;
			if (auction != null && !auction.isOver && (auction.reward as ContractAuctionReward)?.contract == contract)
			{
				auctions.EndCurrentAuction(false);
			}
			for (int waiting = auctions.auctionQueue.Count; waiting > 0; waiting--)
			{
				Auction queued = auctions.auctionQueue.Dequeue();
				if ((queued.reward as ContractAuctionReward)?.contract != contract)
				{
					auctions.auctionQueue.Enqueue(queued);
				}
			}
		}

		/// <summary>
		/// Picks one of the products the town's shops sell, with contracts allowed for it. With too
		/// few players only IgnoreMinPlayerCountWithUnlock lets an offer through, and then only for
		/// a product the local player has unlocked.
		/// </summary>
		public bool OfferNewContract(OfferContractOptions options)
		{
			bool enoughPlayers = CountPlayers() >= minPlayerCount;
			if (!enoughPlayers && (options & OfferContractOptions.IgnoreMinPlayerCountWithUnlock) == 0)
			{
				return false;
			}
			List<ProductDefinition> products = new List<ProductDefinition>();
			foreach (Shop shop in settlement.buildings.shops)
			{
				foreach (ProductDefinition product in shop.sold)
				{
					if (product && !product.disableContracts && !products.Contains(product) && (enoughPlayers || IsUnlockedForLocalPlayer(product)))
					{
						products.Add(product);
					}
				}
			}
			return products.Count > 0 && OfferNewContract(products.RandomItem(true));
		}

		/// <summary>
		/// Fails while an offer stands, without a delivery target or generator, or for a product
		/// without contracts.
		/// </summary>
		public bool OfferNewContract(ProductDefinition product)
		{
			ContractsTarget target = settlement.buildings.contractTarget;
			if (hasContract || !product || product.disableContracts || !target || !generator)
			{
				return false;
			}
			int demand = settlement.productStatistics ? settlement.productStatistics.GetDemand(product, null) : 0;
			int amount = Mathf.Max(1, Mathf.RoundToInt(demand * generator.contractDifficulty.RandomInRange(true)));
			float priceChange = generator.priceChangeRange.RandomInRange(true);
			float price = ManagerBehaviour<GlobalMarket>.instance.GetFinalPrice(product, settlement) * priceChange;
			GameDate dueDate = ManagerBehaviour<TimeManager>.instance.today.AddDays(generator.durationRange.RandomInRange(true));
			_currentContract = new DeliveryContract(settlement, amount, target, product, price, priceChange, dueDate, price * amount * generator.penaltyPercentage);
			ManagerBehaviour<AuctionsManager>.instance.EnqueueAuction(contractAuction.GenerateAuction(settlement, new ContractAuctionReward { contract = _currentContract }));
			return true;
		}

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);
			ManagerBehaviour<TimeManager>.instance.onDayEnd += DayEnd;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= DayEnd;
			}
		}

		/// <summary>
		/// Drops an offer that lapsed, was deprecated elsewhere or reached its due date, and offers a
		/// new one when none stands, unless the campaign holds contracts back or an auction runs or
		/// waits (the towns' offers would otherwise keep the queue full ahead of the players' permit
		/// auctions).
		/// </summary>
		private void DayEnd(GameDate date)
		{
			if (_currentContract != null && (!_currentContract.active || _currentContract.remainingDays == 0))
			{
				RejectContract();
			}
			AuctionsManager auctions = ManagerBehaviour<AuctionsManager>.instance;
			if (!hasContract && !settlement.isDead && !ManagerBehaviour<Campaign.CampaignController>.instance.contractsRestricted && auctions.currentAuction == null && auctions.auctionQueue.Count == 0)
			{
				OfferNewContract(OfferContractOptions.None);
			}
		}

		private static int CountPlayers()
		{
			int count = 0;
			foreach (IActor actor in ManagerBehaviour<ActorManager>.instance.actors)
			{
				if (actor is Player)
				{
					count++;
				}
			}
			return count;
		}

		private static bool IsUnlockedForLocalPlayer(ProductDefinition product)
		{
			foreach (Recipe recipe in RecipeDatabase.instance.GetRecipes(product))
			{
				if (Player.localPlayer.techTree.IsRecipeUnlocked(recipe))
				{
					return true;
				}
			}
			return false;
		}
	}
}
