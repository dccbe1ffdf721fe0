/*
 * Runs the economy features through a hosted game scene by clicking their panels: loans, currency
 * formatting, permit and contract auctions, rivals' permit purchase offers, and company share
 * bundles. Every check reads the local player's balance through the money manager, and money is
 * moved to and from the game state to set up cases the player could or could not afford. The click
 * helpers go through Button.OnPointerClick, so an inactive or non-interactable button ignores the
 * click, which is what lets the refusal tests check that nothing happened. List rows appear only
 * after a frame, which is why ClickRow runs one before searching. Several helpers are internal, so
 * tests elsewhere can reuse them for the headquarters, the region tab and permit auctions.
 */
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>The economy's jobs from the host's scene, then the rules they rest on.</summary>
	[Collection("Engine")]
	public class EconomyTests
	{
		/// <summary>
		/// Looked up on every use, so it keeps working after a quickload replaces the managers.
		/// </summary>
		private static MoneyManager money => ManagerBehaviour<MoneyManager>.instance;

		/// <summary>
		/// Balance is a double, which is why some checks below compare it with a precision of 0
		/// decimals.
		/// </summary>
		private static double balance => money.GetBalance(Player.localPlayer.money);

		private static GameScene ReadyGame(int aiCount = 2)
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, null, aiCount);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		/// <summary>
		/// Asserts the button exists so that a missing button fails with a readable message instead
		/// of a null reference; OnPointerClick then ignores buttons that are inactive or not
		/// interactable, so a refused action simply does nothing.
		/// </summary>
		internal static void Click(Component panel, string button)
		{
			Transform found = panel.transform.Find(button);
			Assert.True(found != null, "No button " + button + " on " + panel.name);
			found.GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		}

		/// <summary>Clicks the button of a row of the panel's list, whose rows the list shows after a frame.</summary>
		internal static void ClickRow(Component panel, string list, int row, string button)
		{
			EngineLoop.RunFrame();
			// Row indexes count the list's DataBindingListElement children in hierarchy order.
			Click(panel.transform.Find(list).GetComponentsInChildren<UI.DataBindings.DataBindingListElement>()[row], button);
		}

		/// <summary>The loans tab of the player's headquarters (placed from the construction bar if there are none), opened by clicks on them and on the tab.</summary>
		internal static LoansPanelUIViewModel LoansPanel()
		{
			// An existing headquarters is reused, so tests that already placed one do not place a
			// second.
			Building hq = Player.localPlayer.hqBuilt ? Player.localPlayer.hq : BuildingTests.PlaceHeadquarters();
			BuildingPanelViewModel panel = ClickedPanel(hq);
			// The tab row's index is the loans module's position in the panel's module list, so
			// the tabs are assumed to be listed in module order.
			ClickRow(panel, "Tabs", panel.modules.IndexOf(hq.GetComponent<Headquarters>().loansBuildingPanelModule), "Open");
			return panel.GetComponentInChildren<LoansPanelUIViewModel>();
		}

		private static T Panel<T>() where T : Object
		{
			// The true argument also finds inactive objects, so windows that are hidden until an
			// event still get found.
			return Object.FindObjectOfType<T>(true);
		}

		/// <summary>Runs days until the next month has started.</summary>
		private static void RunToNextMonth(GameScene scene)
		{
			int month = ManagerBehaviour<TimeManager>.instance.today.Month;
			// Because this compares only the month number, it stops on the first day of the next
			// month.
			while (ManagerBehaviour<TimeManager>.instance.today.Month == month)
			{
				scene.RunDays(1);
			}
		}

		[Fact]
		public void TheCurrencyFormatterShortensToThousandsAndMillionsAndSignsLosses()
		{
			CurrencyFormatter formatter = ScriptableObject.CreateInstance<DefaultCurrencyFormatter>();

			// Short form: 1234567 becomes "$1.23M" with two decimals, -2500 becomes "$2.5k" with a
			// "- " in front, and 999.9 stays below a thousand and shows as "$999".
			Assert.Equal("$1.23M", formatter.Format(1234567f, CurrencyFormat.SHORT));
			Assert.Equal("- $2.5k", formatter.Format(-2500f, CurrencyFormat.SHORT));
			Assert.Equal("$999", formatter.Format(999.9f, CurrencyFormat.SHORT));
			Assert.Equal("- $1,234", formatter.Format(-1234f, CurrencyFormat.NUMBER));
			// FormatText replaces the {currency:2000} placeholder with the formatted amount and
			// leaves the text around it unchanged.
			Assert.Equal("Costs $2,000 a month", formatter.FormatText("Costs {currency:2000} a month", CurrencyFormat.NUMBER));
		}

		[Fact]
		public void TheLoansPanelTakesASettlementLoanWhoseInstalmentsArePaidMonthlyAndWhichIsRepaidEarly()
		{
			GameScene scene = ReadyGame();
			LoansPanelUIViewModel panel = LoansPanel();
			double before = balance;

			// The panel is switched to settlement loans, and the first offer is reduced in amount
			// and in duration before being confirmed.
			Click(panel, "SettlementLoans");
			ClickRow(panel, "Offers", 0, "Take");
			Click(panel, "LessAmount");
			Click(panel, "ShorterDuration");
			float amount = panel.selectedLoan.selectedAmount;
			Click(panel, "Confirm");

			Loan loan = Player.localPlayer.loans.loans.Single();
			Assert.Equal(240000, amount);
			Assert.Equal(before + amount, balance);
			Assert.False(panel.settlementLoansPanelVisible);
			float instalment = loan.GetMonthlyPaymentAmount(Player.localPlayer);
			// The instalment is the amount with 15% added, spread over 24 months: 240000 × 1.15 /
			// 24 = 11500.
			Assert.Equal(amount * 1.15f / 24, instalment, 2);

			double beforeMonth = balance;
			RunToNextMonth(scene);
			// One month boundary takes one instalment, leaves 23 payments, and the day's expenses
			// in the loan-payments bill category equal that instalment.
			Assert.Equal(beforeMonth - instalment, balance, 0);
			Assert.Equal(23, loan.remainingPayments);
			GameDate today = ManagerBehaviour<TimeManager>.instance.today;
			Assert.Equal(instalment, Player.localPlayer.money.GetExpenses(today, today, Player.localPlayer.Get<LoansAgent>().loanPaymentsBillCategory), 0);

			double beforeRepaying = balance;
			ClickRow(panel, "Loans", 0, "Repay");
			Assert.Empty(Player.localPlayer.loans.loans);
			// Early repayment costs the remaining share of the principal without interest: 240000
			// × 23 / 24 = 230000.
			Assert.Equal(beforeRepaying - amount * 23 / 24, balance, 0);
		}

		/// <summary>The panel a click on the building opens, with the tabs it shows.</summary>
		internal static BuildingPanelViewModel ClickedPanel(Building building)
		{
			// The frame after the fake click lets the click handler create the building panel,
			// which is then taken from the handler's existing UI.
			building.FakeClick();
			EngineLoop.RunFrame();
			return building.GetComponent<OpenContextBasedUIOnClick>().alreadyExistingUI.GetComponent<BuildingPanelViewModel>();
		}

		[Fact]
		public void ARivalsHeadquartersShowNoLoansTab()
		{
			GameScene scene = ReadyGame(1);
			Building rivalHq = RivalCompany(scene, ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0])[0];
			// The loans module exists on the rival's headquarters but is left out of the panel's
			// tabs.
			Assert.DoesNotContain(rivalHq.GetComponent<Headquarters>().loansBuildingPanelModule, ClickedPanel(rivalHq).modules);
		}

		[Fact]
		public void ALoanPastTheLimitAndARepaymentWithoutTheMoneyAreRefused()
		{
			ReadyGame();
			LoansPanelUIViewModel panel = LoansPanel();
			// Four attempts at the first offer leave three loans: the fourth is refused, and the
			// panel then reports that no new loan can be taken.
			for (int i = 0; i < 4; i++)
			{
				ClickRow(panel, "Offers", 0, "Take");
				Click(panel, "Confirm");
			}

			Assert.Equal(3, Player.localPlayer.loans.loans.Count);
			Assert.False(panel.canTakeNewLoan);

			// Everything but 1000 is moved to the game state, so repaying a loan worth far more is
			// refused and the balance stays at exactly 1000.
			money.EasyMoneySend(Player.localPlayer.money, State.instance.money, balance - 1000, money.cheatCategory);
			ClickRow(panel, "Loans", 0, "Repay");

			Assert.Equal(3, Player.localPlayer.loans.loans.Count);
			Assert.Equal(1000, balance);
		}

		/// <summary>The region tab of a building of the region, opened by clicks on the building and on the tab.</summary>
		internal static RegionTabViewModel RegionTab(Region region)
		{
			// Uses the first clickable building in the region; the region tab is the module whose
			// object carries a RegionTabViewModel.
			Building building = Object.FindObjectsOfType<OpenContextBasedUIOnClick>().Select(c => c.GetComponent<Building>()).First(b => b.region == region);
			BuildingPanelViewModel panel = ClickedPanel(building);
			ClickRow(panel, "Tabs", panel.modules.FindIndex(m => m.GetComponent<RegionTabViewModel>()), "Open");
			return panel.GetComponentInChildren<RegionTabViewModel>();
		}

		[Fact]
		public void ThePermitAuctionOfTheRegionTabGoesToTheBestBidderWhoPaysAndGetsThePermit()
		{
			GameScene scene = ReadyGame(1);
			GameDate start = ManagerBehaviour<TimeManager>.instance.today;
			Region region = RegionManager.instance.regions.First();
			float cost = PermitManager.instance.GetPermitCost(region);
			AuctionUIPanel panel = ManagerBehaviour<AuctionUIPanel>.instance;

			// Opening the auction places the player's starting bid at the permit's cost, so the
			// player leads at first.
			Click(RegionTab(region), "AuctionPermit");

			Auction auction = ManagerBehaviour<AuctionsManager>.instance.currentAuction;
			Assert.True(panel.panel.activeSelf);
			Assert.True(panel.isHighest);
			Assert.Equal(cost, auction.highestBid.amount);
			// Frames run, for at most 10000, until the rival outbids the player; its bid is the
			// cost plus 10000.
			for (int frame = 0; frame < 10000 && panel.isHighest; frame++)
			{
				EngineLoop.RunFrame();
			}

			BidderViewModel rival = panel.currentAuction.bidders.Single(b => b.isHighesBid);
			Assert.Equal(Currency.ToString(cost + 10000), rival.amountString);
			// The player's next bid steps up again, to cost + 20000, and takes the lead back.
			Click(panel.panel.transform, "Bid");
			Assert.True(panel.isHighest);
			Assert.Equal(cost + 20000, auction.highestBid.amount);

			while (ManagerBehaviour<AuctionsManager>.instance.currentAuction == auction)
			{
				scene.RunDays(1);
			}

			// Whoever holds the highest bid at the end gets the permit and is charged exactly that
			// bid in the bid controller's bill category, counted from the auction's start until
			// today.
			Bid best = auction.bids.OrderByDescending(b => b.amount).First();
			Assert.Same(best, auction.highestBid);
			Assert.Equal(best.bidder, PermitManager.instance.GetPermitOwner(region));
			GameDate today = ManagerBehaviour<TimeManager>.instance.today;
			Assert.Equal(best.amount, best.bidder.money.GetExpenses(start, today, ((MoneyBidController)auction.bidController).billCategory));
			Assert.False(panel.panel.activeSelf);
		}

		/// <summary>Runs frames until the region's permit auction is the current one: a town's contract auction may be running before it.</summary>
		internal static Auction RunUntilPermitAuction(Region region)
		{
			AuctionsManager auctions = ManagerBehaviour<AuctionsManager>.instance;
			// Other auctions, such as a town's contract auction, may run first; the loop waits for
			// an assets reward covering this region, for at most 200000 frames.
			for (int frame = 0; frame < 200000 && !(auctions.currentAuction?.reward is AssetsAuctionReward reward && reward.regions.Contains(region)); frame++)
			{
				EngineLoop.RunFrame();
			}

			return auctions.currentAuction;
		}

		/// <summary>Puts the region's permit up for auction from the region tab and bids whenever outbid until it ends.</summary>
		internal static void WinPermitAuction(Region region)
		{
			Click(RegionTab(region), "AuctionPermit");
			BidUntilItEnds(RunUntilPermitAuction(region));
		}

		/// <summary>Bids in the auction panel whenever the player is outbid, until the auction ends.</summary>
		private static void BidUntilItEnds(Auction auction)
		{
			AuctionUIPanel auctions = ManagerBehaviour<AuctionUIPanel>.instance;
			// Stops when the manager's current auction is no longer this one, which is how the end
			// of an auction shows.
			for (int frame = 0; frame < 200000 && ManagerBehaviour<AuctionsManager>.instance.currentAuction == auction; frame++)
			{
				// Bids only when outbid and allowed, so the player never bids against their own
				// lead.
				if (!auctions.isHighest && auctions.canBid)
				{
					Click(auctions.panel.transform, "Bid");
				}

				EngineLoop.RunFrame();
			}
		}

		[Fact]
		public void ATownsContractAuctionOfANewGameIsWonThroughTheAuctionPanelAndTheContractIsThePlayers()
		{
			ReadyGame(1);
			GameDate start = ManagerBehaviour<TimeManager>.instance.today;
			AuctionsManager auctions = ManagerBehaviour<AuctionsManager>.instance;
			AuctionUIPanel panel = ManagerBehaviour<AuctionUIPanel>.instance;
			// The rival's limit is a share of the player's balance when the auction starts: with little
			// money then, and it all back once it runs, the player outbids the rival within days.
			double savings = balance - 10000;
			money.EasyMoneySend(Player.localPlayer.money, State.instance.money, savings, money.cheatCategory);
			// Frames run until a contract auction starts, for at most 200000; the money is
			// returned only after that.
			for (int frame = 0; frame < 200000 && !(auctions.currentAuction?.reward is ContractAuctionReward); frame++)
			{
				EngineLoop.RunFrame();
			}

			money.EasyMoneySend(State.instance.money, Player.localPlayer.money, savings, money.cheatCategory);
			Auction auction = auctions.currentAuction;
			Contract contract = ((ContractAuctionReward)auction.reward).contract;
			SettlementBase town = (SettlementBase)contract.issuer;
			Assert.True(panel.panel.activeSelf);
			// The panel's custom info area shows the contract's own ToString text.
			Assert.Equal(contract.ToString(), panel.customAuctionInfo.GetComponentInChildren<ContractsAuctionInfoUI>().descriptionString);
			BidUntilItEnds(auction);

			Assert.Same(Player.localPlayer, auction.highestBid.bidder);
			Assert.Contains(contract, Player.localPlayer.contracts.activeContracts);
			// Once won, the contract moves from the town to the player and targets the town's
			// contract depot.
			Assert.False(town.contracts.hasContract);
			Assert.Equal(auction.highestBid.amount, Player.localPlayer.money.GetExpenses(start, ManagerBehaviour<TimeManager>.instance.today, ((MoneyBidController)auction.bidController).billCategory));
			Assert.Same(town.buildings.contractTarget, contract.target);
		}

		/// <summary>The player's headquarters placed from the construction bar, then the permit of a region with a building won from its region tab.</summary>
		private static Region HeadquartersAndAWonRegion(out GameScene scene)
		{
			// A world large enough that the rival starts in another region than the one the player wins.
			scene = GameSceneFixture.NewGame(7, 96, null, 1);
			Assert.True(scene.RunUntilWorldReady());
			// The headquarters is placed outside the first building's region, and that region's
			// permit is then won from its tab.
			Region region = Object.FindObjectOfType<Building>().region;
			BuildingTests.Entry("Headquarters").Invoke();
			// The lambda is a region filter that keeps the free tile out of the region being
			// auctioned.
			BuildingTests.ClickAt(BuildingTests.FreeTile(2, r => r != region));
			WinPermitAuction(region);
			return region;
		}

		[Fact]
		public void APermitWonFromTheRegionTabIsBuiltOnAndARivalsPurchaseOfferForItIsAcceptedInItsWindow()
		{
			Region region = HeadquartersAndAWonRegion(out _);
			Assert.Same(Player.localPlayer, PermitManager.instance.GetPermitOwner(region));
			BuildingTests.RunCommand("Gatherers");
			BuildingTests.Entry("Harvester").Invoke();
			int tile = BuildingTests.FreeTile(2, r => r == region);
			BuildingTests.ClickAt(tile);
			Building harvester = ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);
			Assert.Same(Player.localPlayer, harvester.buildingOwner);

			AiPlayer rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			PermitPurchaseOfferWindowViewModel window = Panel<PermitPurchaseOfferWindowViewModel>();
			Assert.False(window.isOpen);
			Player.localPlayer.Get<LocalPlayerPurchaseOfferAgent>().DebugForceRandomOffer();
			Assert.True(window.isOpen);
			int offered = window.offeredAmount;
			// The offer is the permit's cost plus 75% of what the harvester cost to build,
			// rounded: for example, 50000 + 0.75 × 20000 = 65000.
			Assert.Equal(Mathf.RoundToInt(PermitManager.instance.GetPermitCost(region) + 0.75f * (float)harvester.paidToBuildAmount), offered);

			// The offer is kept through a save and load, with its amount.
			SavegameTests.Quicksave();
			BuildingTests.PressKey(KeyCode.F9);
			Assert.True(SceneLoading.gameScene.RunUntilWorldReady());
			window = Panel<PermitPurchaseOfferWindowViewModel>();
			Assert.Equal(offered, window.offeredAmount);
			// After the quickload, the region, harvester and rival are looked up again because the
			// old objects belong to the unloaded scene.
			region = window.region;
			harvester = ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);
			rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			double before = balance;

			// Closed, the window opens again by the button beside it, shown after a frame.
			Click(window, "Close");
			// A frame has to pass after closing before the OpenOffer button beside the window is
			// shown.
			EngineLoop.RunFrame();
			Click(window.transform.parent, "OpenOffer");
			Assert.True(window.isOpen);
			Click(window, "Accept");

			Assert.False(window.isOpen);
			// Accepting pays the offered amount and hands both the permit and the harvester on it
			// to the rival.
			Assert.Equal(before + offered, balance);
			Assert.Same(rival, PermitManager.instance.GetPermitOwner(region));
			Assert.Same(rival, harvester.buildingOwner);
		}

		/// <summary>The rival's headquarters and a warehouse beside it, as its building queue places them (a recipe user that serves none of its goals the rival demolishes).</summary>
		private static Building[] RivalCompany(GameScene scene, AiPlayer rival)
		{
			// Buildings created in code do not go through construction, so every built-callback
			// receiver is invoked by hand to finish the building as if it had been built.
			Building Place(string prefab, int tile)
			{
				Int2 at = Tile.GetCoordinates(tile);
				Building building = Building.Create(Resources.Load<Building>("Buildings/" + prefab), at.x, at.y, Direction.South, rival);
				building.Invoke<Building, IBuildingBuiltCallbackReceiver>((receiver, built) => receiver.OnBuilt(built));
				return building;
			}

			Building hq = Place("Headquarters", BuildingTests.FreeTile(2));
			Building warehouse = Place("Warehouse", BuildingTests.FreeTile(2, r => r == hq.region));
			// The two days let the rival's agents take in the new buildings, so the headquarters
			// becomes rival.hq.
			scene.RunDays(2);
			return new[] { hq, warehouse };
		}

		/// <summary>The row of the players panel's list of companies that shows the player of that index.</summary>
		private static Component Company(PlayersInfoUIPanel panel, int row) => panel.transform.Find("Companies").GetChild(row);

		[Fact]
		public void TheSharesPanelBuysARivalsBundlesUntilATakeoverWhoseBuildingsAreSoldThroughTheConfirmation()
		{
			GameScene scene = ReadyGame(1);
			AiPlayer rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			Building[] buildings = RivalCompany(scene, rival);
			Assert.Same(buildings[0], rival.hq);
			PlayersInfoUIPanel panel = Panel<PlayersInfoUIPanel>();
			// The toggle beside the panel hides it and brings it back.
			Click(panel.transform.parent, "Toggle");
			Assert.False(panel.gameObject.activeSelf);
			Assert.True(panel.transform.parent.Find("Toggle").gameObject.activeInHierarchy);
			Click(panel.transform.parent, "Toggle");
			Assert.True(panel.gameObject.activeSelf);
			int row = panel.players.FindIndex(p => p.actorName == rival.actorName);
			Component company = Company(panel, row);
			CompanySharesAgent shares = rival.Get<CompanySharesAgent>();
			int regionsValue = rival.Get<CompanyStats>().ComputeRegionsValue();

			// Every bundle but the last is bought; bundle n costs 10% of the regions' value raised
			// by 10% per index, with rounding at each stage: for a value of 100000, bundle 2 costs
			// round(0.1 × 120000) = 12000.
			for (int bundle = 0; bundle < shares.bundleCount - 1; bundle++)
			{
				int price = shares.GetBundlePurchasePrice(shares.bundles[bundle]);
				Assert.Equal(Mathf.RoundToInt(0.1f * Mathf.RoundToInt(regionsValue * (1 + 0.1f * bundle))), price);
				double before = balance;
				ClickRow(company, "Bundles", bundle, "Buy");
				Assert.Equal(before - price, balance);
				Assert.Same(Player.localPlayer, shares.bundles[bundle].owner);
			}

			double beforeSale = balance;
			// Selling bundle 0 back returns its index-0 price, round(0.1 × regionsValue).
			ClickRow(company, "Bundles", 0, "Sell");
			Assert.Same(rival, shares.bundles[0].owner);
			Assert.Equal(beforeSale + Mathf.RoundToInt(0.1f * regionsValue), balance);

			ClickRow(company, "Bundles", 0, "Buy");
			// Buying the last bundle gives the player every bundle; after a frame the rival is
			// removed and its warehouse and the warehouse's region permit pass to the player.
			ClickRow(company, "Bundles", shares.bundleCount - 1, "Buy");
			EngineLoop.RunFrame();

			Assert.DoesNotContain(rival, ManagerBehaviour<ActorManager>.instance.actors);
			Assert.DoesNotContain(panel.players, p => p.actorName == rival.actorName);
			Assert.Same(Player.localPlayer, buildings[1].buildingOwner);
			Assert.Same(Player.localPlayer, PermitManager.instance.GetPermitOwner(buildings[1].region));
			SellCompanyBuildingsConfirmation sell = panel.sellCompanyBuildingPopup;
			Assert.True(sell.gameObject.activeSelf);
			// Confirming the sale destroys the taken-over warehouse, which then compares as false
			// the way a destroyed Unity object does.
			Click(sell, "Yes");
			EngineLoop.RunFrame();
			Assert.False(buildings[1]);
			Assert.False(sell.gameObject.activeSelf);
		}

		[Fact]
		public void ALoansFreeMonthsChargeNothingThenEachMonthPaysItsShareWithInterestUntilTheLastEndsIt()
		{
			GameScene scene = ReadyGame(0);
			LoansAgent loans = Player.localPlayer.Get<LoansAgent>();
			double before = balance;

			// A loan of 1200 at 0.2: the first month charges nothing and still leaves 2 payments.
			loans.AddLoan(State.instance, loans.starterLoan, 1200, 0.2f, 2);
			Loan loan = loans.loans.Single();
			Assert.Equal(before + 1200, balance);
			Assert.Equal(1200, loan.amountToPay);

			RunToNextMonth(scene);
			Assert.Equal(before + 1200, balance);
			Assert.Equal(2, loan.remainingPayments);

			RunToNextMonth(scene);
			// Each later month pays half the principal plus 20%: 600 × 1.2 = 720, which leaves 600
			// to pay.
			Assert.Equal(before + 1200 - 720, balance, 0);
			Assert.Equal(600, loan.amountToPay);

			RunToNextMonth(scene);
			// The second payment of 720, 1440 in all, ends the loan and removes it from the agent.
			Assert.Equal(before + 1200 - 1440, balance, 0);
			Assert.Empty(loans.loans);
		}

		[Fact]
		public void BidsStepUpToTheThresholdAndTheBestUnderTheControllersOrderLeads()
		{
			BidController bids = Object.Instantiate(Resources.Load<AuctionDefinition>("Auctions/Permit").bidController);
			var low = new Bid(null, 100);
			var high = new Bid(null, 200);

			// Without a threshold, the next ascending bid after 95000 is 105000, and Compare ranks
			// the higher bid first.
			Assert.Equal(105000, bids.NextBid(95000));
			Assert.True(bids.Compare(high, low) < 0);
			bids.useThreshold = true;
			bids.threshold = 100000;
			// With a threshold of 100000, an ascending step from 95000 stops at the threshold
			// instead of reaching 105000.
			Assert.Equal(100000, bids.NextBid(95000));
			bids.bidType = BidController.BidType.DESCENDING;
			// In descending mode, steps go down but never below the threshold: both 105000 and
			// 101000 lead to 100000, and Compare then ranks the lower bid first.
			Assert.Equal(100000, bids.NextBid(105000));
			Assert.Equal(100000, bids.NextBid(101000));
			Assert.True(bids.Compare(low, high) < 0);
		}

		[Fact]
		public void APermitAuctionTheOpenerCannotPayIsNotHeldAndTheLeaderCannotOutbidItself()
		{
			ReadyGame(0);
			Region region = Object.FindObjectOfType<Building>().region;
			RegionTabViewModel tab = RegionTab(region);
			AuctionUIPanel panel = ManagerBehaviour<AuctionUIPanel>.instance;
			double before = balance;
			// Leaving only 1000 makes the starting bid unaffordable, so the tab shows its notice
			// and clicking the auction button starts no auction.
			money.EasyMoneySend(Player.localPlayer.money, State.instance.money, before - 1000, money.cheatCategory);

			Assert.True(tab.cannotAffordStartingBidUiVisible);
			Click(tab, "AuctionPermit");
			Assert.Null(ManagerBehaviour<AuctionsManager>.instance.currentAuction);
			Assert.False(panel.panel.activeSelf);

			money.EasyMoneySend(State.instance.money, Player.localPlayer.money, before - 1000, money.cheatCategory);
			Click(tab, "AuctionPermit");
			// The leading opener's Bid click is ignored, so the auction keeps a single bid at the
			// permit's cost.
			Click(panel.panel.transform, "Bid");
			Auction auction = ManagerBehaviour<AuctionsManager>.instance.currentAuction;
			Assert.Equal(PermitManager.instance.GetPermitCost(region), auction.highestBid.amount);
			Assert.Equal(1, auction.bids.count);
		}

		[Fact]
		public void ARivalsOfferRejectedInItsWindowOrLeftToExpireLeavesTheRegion()
		{
			Region region = HeadquartersAndAWonRegion(out GameScene scene);
			LocalPlayerPurchaseOfferAgent offers = Player.localPlayer.Get<LocalPlayerPurchaseOfferAgent>();
			PermitPurchaseOfferWindowViewModel window = Panel<PermitPurchaseOfferWindowViewModel>();
			double before = balance;

			offers.DebugForceRandomOffer();
			// The forced offer targets the player's only won region.
			Assert.Same(region, offers.currentOffer.region);
			Click(window, "Reject");
			Assert.False(window.isOpen);
			Assert.False(offers.HasOffer());

			offers.DebugForceRandomOffer();
			Assert.True(window.isOpen);
			// The window is still open one day before autoRejectAfterDays; the next day rejects
			// the offer, leaving the permit and the balance unchanged.
			scene.RunDays(offers.autoRejectAfterDays - 1);
			Assert.True(window.isOpen);
			scene.RunDays(1);

			Assert.False(offers.HasOffer());
			Assert.False(window.isOpen);
			Assert.Same(Player.localPlayer, PermitManager.instance.GetPermitOwner(region));
			Assert.Equal(before, balance);
		}

		[Fact]
		public void ABundleOfACompanyWithoutHeadquartersOrBeyondTheBuyersMoneyIsRefused()
		{
			GameScene scene = ReadyGame(1);
			AiPlayer rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			// Row 1 of the companies list is taken to be the rival.
			Component company = Company(Panel<PlayersInfoUIPanel>(), 1);
			CompanyShareBundle bundle = rival.Get<CompanySharesAgent>().bundles[0];
			double before = balance;

			// The rival has no headquarters yet, so the purchase is refused and the bundle stays
			// with the rival.
			ClickRow(company, "Bundles", 0, "Buy");
			Assert.Same(rival, bundle.owner);

			RivalCompany(scene, rival);
			// The balance is left one short of the bundle's price, so even with headquarters
			// placed the purchase is refused and the balance stays at price − 1.
			money.EasyMoneySend(Player.localPlayer.money, State.instance.money, before - bundle.GetPrice() + 1, money.cheatCategory);
			ClickRow(company, "Bundles", 0, "Buy");
			Assert.Same(rival, bundle.owner);
			Assert.Equal(bundle.GetPrice() - 1, balance);
		}
	}
}
