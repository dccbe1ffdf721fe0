/*
 * Collects campaign progress counters from game events so that campaign objectives can read them
 * in CheckCompleted. Initialize must run before anything is recorded. It sizes the per-tier money
 * lists and subscribes private handlers to EventDispatcher events and to AuctionsManager's
 * auction-ended callback. Each handler then adds to a counter or a money total, or records
 * something the player has seen or done. Fields marked SavegameSerialized persist in saves, but
 * the _initialized flag does not, so a restored instance registers its handlers again on its first
 * Initialize call. The counters have public getters and private setters, so only code in this
 * class changes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoTor;
using UnityEngine;

namespace Campaign
{
    [SavegameSpecialSerialized] 
    public class CampaignStatistics
    {
        /// <summary>
        /// Not saved, so it starts false in every instance, including one restored from a save; it
        /// stops the same handlers from being registered twice when Initialize is called again.
        /// </summary>
        [NonSerialized] private bool _initialized = false;
        
        /// <summary>
        /// Running totals of sale revenue keyed by product category name; the first sale of a
        /// category adds the key and later sales add to its value.
        /// </summary>
        [SavegameSerialized] public readonly Dictionary<String, double> totalMoneyMadeByProductCategoriesInShops = new Dictionary<string, double>();
        /// <summary>
        /// Same bookkeeping as the shop totals, but filled by OnProductSoldByState for sales to the
        /// state.
        /// </summary>
        [SavegameSerialized] public readonly Dictionary<String, double> totalMoneyMadeByProductCategoriesToState = new Dictionary<string, double>();
        
        /// <summary>
        /// Revenue per product tier, indexed by tier number; Initialize fills ten zeroed slots when
        /// the list is empty, so tiers 0 to 9 are the only indices the handlers can add to.
        /// </summary>
        [SavegameSerialized] 
        public readonly List<double> totalMoneyMadeByProductTiersInShops = new List<double>();
        [SavegameSerialized] 
        public readonly List<double> totalMoneyMadeByProductTiersToState = new List<double>();
        
        /// <summary>
        /// These sets record only whether something happened at least once; adding a name, type or
        /// command that is already present changes nothing.
        /// </summary>
        [SavegameSerialized] public readonly HashSet<string> buildingsNamesWhichPanelsWasOpened = new HashSet<string>();
        [SavegameSerialized] public readonly HashSet<StaticPanelType> staticPanelsTypesThatWasOpened = new HashSet<StaticPanelType>();
        [SavegameSerialized] public readonly HashSet<string> uiWindowsNamesThatWasOpened = new HashSet<string>();
        [SavegameSerialized] public readonly HashSet<ConstructionBarCommandBehaviour> executedConBarCommands = new HashSet<ConstructionBarCommandBehaviour>();
        [SavegameSerialized] public readonly HashSet<CameraManipulationType> cameraManipulationsDoneWithKeyboard = new HashSet<CameraManipulationType>();
        [SavegameSerialized] public readonly HashSet<CameraManipulationType> cameraManipulationsDoneWithMouse = new HashSet<CameraManipulationType>();
        
        /// <summary>
        /// These are lists rather than sets, so OnContextUIOpened checks Contains before adding,
        /// which keeps each shop building in at most one entry per list.
        /// </summary>
        [SavegameSerialized] public readonly List<Building> shopsWhichPanelsWasOpenedHomeRegion = new List<Building>();
        [SavegameSerialized] public readonly List<Building> shopsWhichPanelsWasOpenedNonHomeRegion = new List<Building>();
        
        /// <summary>
        /// Backing fields carry the save attribute, while the properties below give read-only
        /// access outside this class.
        /// </summary>
        [SavegameSerialized] private int _auctionsWon = 0;
        [SavegameSerialized] private int _contractAuctionsWon = 0;
        [SavegameSerialized] private int _timesObjectLabelsModeToggled = 0;
        [SavegameSerialized] private int _productsMovedByRoad = 0;
        [SavegameSerialized] private int _productsMovedByRail = 0;
        [SavegameSerialized] private int _dynamicEventsCompleted = 0;
        [SavegameSerialized] private int _deliveryContractsCompleted = 0;
        [SavegameSerialized] private int _settlementAdvancementCount = 0;
        [SavegameSerialized] private int _playerPurchasedCompanySharesCount;

        /// <summary>
        /// Ids of map overlays shown at least once.
        /// </summary>
        [SavegameSerialized] public readonly HashSet<string> showedMapOverlays = new HashSet<string>();
        
        public int auctionsWon { get => _auctionsWon; private set => _auctionsWon = value; }
        public int contractAuctionsWon { get => _contractAuctionsWon; private set => _contractAuctionsWon = value; }
        public int timesObjectLabelsModeToggled { get => _timesObjectLabelsModeToggled; private set => _timesObjectLabelsModeToggled = value; }
        public int productsMovedByRoad { get => _productsMovedByRoad; private set => _productsMovedByRoad = value; }
        public int productsMovedByRail { get => _productsMovedByRail; private set => _productsMovedByRail = value; }
        public int dynamicEventsCompleted { get => _dynamicEventsCompleted; private set => _dynamicEventsCompleted = value; }
        public int deliveryContractsCompleted { get => _deliveryContractsCompleted; private set => _deliveryContractsCompleted = value; }
        public int settlementAdvancementCount { get => _settlementAdvancementCount; private set => _settlementAdvancementCount = value; }
        public int playerPurchasedCompanySharesCount { get => _playerPurchasedCompanySharesCount; private set => _playerPurchasedCompanySharesCount = value; }

        /// <summary>
        /// Prepares the tier lists and subscribes every handler; only the first call on an instance
        /// does any work.
        /// </summary>
        public void Initialize()
        {
            if (_initialized) return;
            _initialized = true;

            // Only the shop list is checked, but both tier lists are filled together. Lists
            // restored from a save keep their values and are not padded again, while on a fresh
            // instance both end up with ten 0.0 entries.
            if (totalMoneyMadeByProductTiersInShops.Count == 0)
            {
                for (int i = 0; i < 10; i++)
                {
                    totalMoneyMadeByProductTiersInShops.Add(0.0);
                    totalMoneyMadeByProductTiersToState.Add(0.0);

                }
            }
            
            // Each receiver is registered with this instance as its owner; from here on the
            // dispatcher runs the handlers whenever it sends the matching event.
            EventDispatcher.instance.AddReceiver<GameActionPerformedEvent>(this, OnGameActionPerformed);
            EventDispatcher.instance.AddReceiver<PlayersProductSoldByShopEvent>(this, OnProductSoldByShop);
            EventDispatcher.instance.AddReceiver<PlayersProductSoldByStateEvent>(this, OnProductSoldByState);
            EventDispatcher.instance.AddReceiver<StaticPanelOpenedEvent>(this, OnStaticPanelOpened);
            EventDispatcher.instance.AddReceiver<UIOpenedEvent>(this, OnWindowOpened);
            EventDispatcher.instance.AddReceiver<ObjectLabelsModeToggledEvent>(this, OnObjectLabelsModeToggled);
            EventDispatcher.instance.AddReceiver<ConstructionBarCommandExecuteEvent>(this, OnConBarCommandExecuted);
            EventDispatcher.instance.AddReceiver<ContextUIOpenEvent>(this, OnContextUIOpened);
            EventDispatcher.instance.AddReceiver<DynamicEventEndedEvent>(this, OnDynamicEventEnded);
            EventDispatcher.instance.AddReceiver<ContractCompletedEvent>(this, OnContractCompleted);
            EventDispatcher.instance.AddReceiver<SettlementAdvancementCompletedEvent>(this, OnSettlementAdvancementCompleted);
            EventDispatcher.instance.AddReceiver<CompanySharePurchasedEvent>(this, OnCompanySharePurchased);
            EventDispatcher.instance.AddReceiver<MapOverlayShowedEvent>(this, OnMapOverlayShowed);

            // Auctions report through a C# event on the manager rather than through the
            // dispatcher.
            AuctionsManager.instance.onAuctionEnded += OnAuctionEnded;
        }

        private void OnMapOverlayShowed(MapOverlayShowedEvent @event)
        {
            showedMapOverlays.Add(@event.overlayID);
        }

        /// <summary>
        /// Only purchases made by the local player count; shares bought by others are ignored.
        /// </summary>
        private void OnCompanySharePurchased(CompanySharePurchasedEvent @event)
        {
            if (@event.buyer.id == Player.localPlayer.id)
                playerPurchasedCompanySharesCount += 1;
        }

        private void OnSettlementAdvancementCompleted(SettlementAdvancementCompletedEvent @event)
        {
            settlementAdvancementCount += 1;
            Debug.Log($"Settlement advanced, total count: {settlementAdvancementCount}");
        }

        /// <summary>
        /// The type test also matches subclasses of DeliveryContract; other contract types leave
        /// the counter unchanged.
        /// </summary>
        private void OnContractCompleted(ContractCompletedEvent @event)
        {
            if (@event.contract is DeliveryContract)
                deliveryContractsCompleted += 1;
        }

        /// <summary>
        /// Dynamic events that end without being completed leave the counter unchanged.
        /// </summary>
        private void OnDynamicEventEnded(DynamicEventEndedEvent @event)
        {
            if (@event.dynamicWorldEvent.completed)
                dynamicEventsCompleted += 1;
        }

        /// <summary>
        /// Records building panels opened through context UI: the building's prefab name every
        /// time, and for shops also whether the shop is in the home region.
        /// </summary>
        private void OnContextUIOpened(ContextUIOpenEvent @event)
        {
            if (@event.ui == null) return;
            var buildingPanel = @event.ui.GetComponent<BuildingPanelViewModel>();

            // Panels without a BuildingPanelViewModel component, or without a building, are
            // skipped.
            if (buildingPanel && buildingPanel.building)
            {
                buildingsNamesWhichPanelsWasOpened.Add(buildingPanel.building.prefab.buildingName);

                if (buildingPanel.building.tags.Contains(BuildingTag.ShopTag))
                {
                    // A shop counts as home region only when the player has an HQ in the same
                    // region; with no HQ, every shop goes to the non-home list.
                    if (Player.localPlayer.hq != null && buildingPanel.building.region == Player.localPlayer.hq.region)
                    {
                        if (!shopsWhichPanelsWasOpenedHomeRegion.Contains(buildingPanel.building))
                            shopsWhichPanelsWasOpenedHomeRegion.Add(buildingPanel.building);
                    }
                    else
                    {
                        if (!shopsWhichPanelsWasOpenedNonHomeRegion.Contains(buildingPanel.building))
                            shopsWhichPanelsWasOpenedNonHomeRegion.Add(buildingPanel.building);
                    }
                }
            }
        }

        private void OnObjectLabelsModeToggled(ObjectLabelsModeToggledEvent @event)
        {
            timesObjectLabelsModeToggled += 1;
        }
        
        /// <summary>
        /// Keyed by the window controller's name, so two windows with the same name count as one
        /// entry.
        /// </summary>
        private void OnWindowOpened(UIOpenedEvent @event)
        {
            uiWindowsNamesThatWasOpened.Add(@event.windowController.name);
        }
        
        /// <summary>
        /// Stores the command's behaviour rather than the command, so different commands that share
        /// a behaviour make one entry.
        /// </summary>
        private void OnConBarCommandExecuted(ConstructionBarCommandExecuteEvent commandExecuteEvent)
        {
            executedConBarCommands.Add(commandExecuteEvent.command.behaviour);
        }

        private void OnStaticPanelOpened(StaticPanelOpenedEvent @event)
        {
            staticPanelsTypesThatWasOpened.Add(@event.panelType);
        }

        private void OnGameActionPerformed(GameActionPerformedEvent gameActionEvent)
        {
            CheckCameraMovementAndZoom(gameActionEvent);
        }
        
        /// <summary>
        /// Only CameraManipulatedGameAction actions are recorded, and other actions pass through
        /// untouched. The keyboard flag picks the set, so a manipulation done both ways ends up in
        /// both sets.
        /// </summary>
        private void CheckCameraMovementAndZoom(GameActionPerformedEvent gameActionEvent)
        {
            if (!(gameActionEvent.action is CameraManipulatedGameAction cameraManipulatedGameAction)) return;

            if (cameraManipulatedGameAction.keyboard)
            {
                cameraManipulationsDoneWithKeyboard.Add(cameraManipulatedGameAction.manipulation);
            }
            else
            {
                cameraManipulationsDoneWithMouse.Add(cameraManipulatedGameAction.manipulation);
            }
        }
        
        /// <summary>
        /// Counts an auction as won when its highest bid belongs to the local player, so an auction
        /// with no bids is not a win. A null auction is logged as an error and ignored.
        /// </summary>
        void OnAuctionEnded(Auction auction)
        {
            if (auction == null)
            {
                Debug.LogError("Ended auction is null!");
                return;
            }

            if (auction.highestBid != null && auction.highestBid.bidder.id == Player.localPlayer.id)
            {
                Debug.Log("Auction ended, player is highest bidder. " + auction.title);
                
                // contractAuctionsWon is a subset of auctionsWon, because a win with a contract
                // reward raises both counters.
                auctionsWon += 1;
                if (auction.reward is ContractAuctionReward)
                    contractAuctionsWon += 1;
            }
        }

        /// <summary>
        /// Adds the sale's overall price to its category total and to the tier total of the
        /// product's first recipe. For example, sales of 100 and then 50 in one category leave that
        /// category at 150. A product with no recipe updates only the category total.
        /// </summary>
        private void OnProductSoldByShop(PlayersProductSoldByShopEvent @event)
        {
            if (totalMoneyMadeByProductCategoriesInShops.ContainsKey(@event.productDefinition.category.categoryName))
                totalMoneyMadeByProductCategoriesInShops[@event.productDefinition.category.categoryName] += @event.overallPrice;
            else
                totalMoneyMadeByProductCategoriesInShops.Add(@event.productDefinition.category.categoryName, @event.overallPrice);
            
            var recipes = RecipeDatabase.instance.GetRecipes(@event.productDefinition);
            // The tier comes from the first recipe returned and indexes the ten-slot list, so it
            // must lie in 0 to 9.
            if (recipes.count > 0)
                totalMoneyMadeByProductTiersInShops[recipes[0].tier] += @event.overallPrice;
        }
        
        /// <summary>
        /// Same bookkeeping as OnProductSoldByShop, but into the totals for sales to the state.
        /// </summary>
        private void OnProductSoldByState(PlayersProductSoldByStateEvent @event)
        {
            if (totalMoneyMadeByProductCategoriesToState.ContainsKey(@event.productDefinition.category.categoryName))
                totalMoneyMadeByProductCategoriesToState[@event.productDefinition.category.categoryName] += @event.overallPrice;
            else
                totalMoneyMadeByProductCategoriesToState.Add(@event.productDefinition.category.categoryName, @event.overallPrice);
            
            var recipes = RecipeDatabase.instance.GetRecipes(@event.productDefinition);
            if (recipes.count > 0)
                totalMoneyMadeByProductTiersToState[recipes[0].tier] += @event.overallPrice;
        }

        /// <summary>
        /// Unlike the handlers above, this is not registered in Initialize; it is public and is
        /// called directly. It counts only requests whose destination is owned by the local player,
        /// and it matches the network by name against road and rail, so any other network adds
        /// nothing. For example, a road request of 20 units raises productsMovedByRoad by 20.
        /// </summary>
        public void OnTransportRequestCompleted(TransportRequest transportRequest)
        {
            if (transportRequest.destination.owner == Player.localPlayer)
            {
                if (transportRequest.network.networkName == ConnectivityNetworks.Road.networkName)
                    productsMovedByRoad += transportRequest.productAmount;
                else if (transportRequest.network.networkName == ConnectivityNetworks.Rail.networkName)
                    productsMovedByRail += transportRequest.productAmount;
            }
        }
    }
}
