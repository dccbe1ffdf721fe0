/*
 * Grows resource nodes on a day-count timer around a spawner, buys products through a wholesaler's
 * buy requests, and builds bridge descriptions for a tile. TreeSpawner counts down day ends, then
 * places its node on a random empty tile within its radius. Wholesaler keeps savegame-serialized
 * requests that decide which deliveries it accepts, and it pays for every storage put.
 * BridgeDataHelper caches the tunnel-bridge modules of all networks. From those it builds one
 * BridgeData per bridge that covers a tile, adding tier and one-way details read from the same
 * network's other modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	public class TreeSpawner : MonoBehaviour
	{
		private void Start()
		{
			// The counter starts full, so the first node appears after spawnInterval day ends.
			// With spawnInterval 3 the counter goes 2, 1, 0 and spawns on the third day end.
			this.spawnCounter = this.spawnInterval;
			ManagerBehaviour<TimeManager>.instance.onDayEnd += this.OnDayEnd;
		}

		private void OnDayEnd(GameDate gd)
		{
			this.spawnCounter--;
			// Because the test is <= rather than ==, a spawnInterval of zero or less spawns on
			// every day end.
			if (this.spawnCounter <= 0)
			{
				this.SpawnNode(this.node, this.GetEmptyTile());
				this.spawnCounter = this.spawnInterval;
			}
		}

		private int GetEmptyTile()
		{
			// The center is recomputed from the current transform on each call, so the search
			// follows the spawner's present position.
			this.center = Tile.GetIndex(base.transform.position);
			Vector2Int coordinatesVector = Tile.GetCoordinatesVector(this.center);
			// Comparing squared distances avoids a square root. With radius 4, only tiles of the
			// scanned square whose squared distance to the center is below 16 are kept.
			float radiusSq = this.radius * this.radius;
			this._emptyTiles.Clear();
			for (int i = -this.radius; i < this.radius; i++)
			{
				for (int j = -this.radius; j < this.radius; j++)
				{
					int index = Tile.GetIndex(coordinatesVector.x + i, coordinatesVector.y + j);
					if (Tile.DistanceSq(index, this.center) < radiusSq && this.TileIsEmpty(index))
					{
						this._emptyTiles.Add(index);
					}
				}
			}
			// The candidate list is a field that is cleared and refilled on each call instead of
			// being allocated anew.
			return Utils.RandomItem<int>(this._emptyTiles, true);
		}

		private void SpawnNode(ResourceNode node, int tile)
		{
			if (!this.TileIsEmpty(tile))
			{
				Debug.LogError(string.Format("Trying to spawn a new tree at a non-empty tile {0}", tile));
				return;
			}
			ResourceNode.Create(node, tile);
		}

		private bool TileIsEmpty(int tile)
		{
			// A tile counts as empty when it is not blocked for CantBuildNetwork and the world's
			// per-tile node array holds no resource node there.
			return !ManagerBehaviour<World>.instance.block.IsBlocked(tile, BlockReason.CantBuildNetwork) && ManagerBehaviour<World>.instance.resourceNodes.resourceNodes[tile] == null;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= this.OnDayEnd;
			}
			if (ManagerBehaviour<EventDispatcher>.instance)
			{
				ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<TileUpdateEvent>(this);
			}
		}

		[GameDataObjectProperty(typeof(ResourceNode), null)]
		public ResourceNode node;

		public int radius;

		public int spawnInterval;

		private int spawnCounter;

		private List<int> _emptyTiles = new List<int>();

		private int center = -1;
	}
    public class Wholesaler : BuildingBehaviour, ILogisticsAcceptControl, IBuildingPanelModuleValidator
    {
        public float GetMarkup()
        {
            return this.saleMarkup;
        }

        public float GetProductPrice(ProductDefinition productDefinition)
        {
            // With saleMarkup 1.25, a product whose final market price is 8 pays 10 per unit.
            return ManagerBehaviour<GlobalMarket>.instance.GetFinalPrice(productDefinition, null) * this.GetMarkup();
        }

        public float GetRequestedAmount(ProductDefinition productDefinition)
        {
            // Sums every request for the product, so requests of 5 and 3 give 8, and no matching
            // request gives 0.
            return (from r in this.requests
                    where r.product == productDefinition
                    select r).Sum((BuyRequest r) => r.amount);
        }

        public bool HasRequestForProduct(ProductDefinition productDefinition)
        {
            return this.requests.Any((BuyRequest r) => r.product == productDefinition);
        }

        private void Awake()
        {
            this.storage.onPut += this.OnStoragePut;
        }

        private void OnDestroy()
        {
            this.storage.onPut -= this.OnStoragePut;
        }

        /// <summary>
        /// Each storage put pays the deliverer the marked-up unit price for every unit put, taken from the building
        /// owner's money.
        /// </summary>
        private void OnStoragePut(ProductDefinition product, int amount, IActor deliverer)
        {
            ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(this.building.GetOwner().money, deliverer.money, this.GetProductPrice(product) * amount, this.buyBillCategory, base.transform.position, 0f);
        }

        public int GetStoredAmount(ProductDefinition product)
        {
            int storedAmount = this.storage.Count(product, false, false);
            // Goods held in a linked warehouse are counted as stored here as well.
            if(this.warehouseClient.warehouse)
            {
                storedAmount += this.warehouseClient.warehouse.storage.Count(product, false, false);
            }
            return storedAmount;
        }

        public int GetReservedInStorage(ProductDefinition product)
        {
            int withReservations = this.storage.Count(product, false, false);
            int withoutReservations = this.storage.Count(product);
            // Takes the difference of the two counts, floored at zero: counts of 7 and 4 give 3,
            // while 4 and 7 give 0.
            return Mathf.Max(0, withReservations - withoutReservations);
        }

        public void CancelRequest(BuyRequest request)
        {
            this.requests.Remove(request);
        }

        public BuyRequest MakeRequest(ProductDefinition product, int amount)
        {
            // Each call appends a new request even if one for the product exists. All lookups
            // match by product, so requests for the same product add up.
            BuyRequest buyRequest = new BuyRequest
            {
                active = true,
                amount = amount,
                product = product
            };
            this.requests.Add(buyRequest);
            return buyRequest;
        }

        public bool CanAccept(IActor actor, ProductDefinition product)
        {
            // The owner may not deliver here, since OnStoragePut would pay the owner out of its
            // own money.
            if (actor == this.building.GetOwner())
            {
                return false;
            }
            // Any request for the product is enough; the active flag and the amount are not
            // checked here.
            foreach (BuyRequest buyRequest in this.requests)
            {
                if (buyRequest.product == product)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsValidatorForModule(BuildingPanelModule module)
        {
            return module == this.wholesalerModule;
        }

        public bool ValidateModule(BuildingPanelModule module)
        {
            // The wholesaler module is allowed only for players other than the building's owner.
            return this.building.GetOwner() != Player.localPlayer;
        }

        public IWarehouseClient warehouseClient
        {
            get
            {
                return this._warehouseClient.Get(this);
            }
        }

        [GameDataObjectProperty(typeof(BuildingPanelModule), null)]
        public BuildingPanelModule destinationModule;

        [SavegameSerialized]
        public List<BuyRequest> requests;

        [GameDataObjectProperty(typeof(MoneyBillCategory), null)]
        public MoneyBillCategory buyBillCategory;

        [GameDataObjectProperty(typeof(BuildingPanelModule), null)]
        public BuildingPanelModule wholesalerModule;

        public float saleMarkup = 1.25f;

        private LazyComponentRef<IWarehouseClient> _warehouseClient;

    }

    [Serializable]
    public class BuyRequest
    {
        public bool infinite
        {
            get
            {
                // Since amount is an int, only exactly int.MaxValue makes a request infinite.
                return this.amount >= int.MaxValue;
            }
        }

        public bool active;

        public ProductDefinition product;

        public int amount;
    }
    [Serializable]
    public struct BridgeData : IEquatable<BridgeData>
    {
        public bool isOneWay
        {
            get
            {
                return this.tierType == ConnectivityNetworkTierType.OneWay;
            }
        }

        public BridgeData(string networkName, Int2 rampTiles, byte tier)
        {
            this.networkName = networkName;
            this.rampOnePos = Tile.GetPosition(rampTiles.x);
            this.rampTwoPos = Tile.GetPosition(rampTiles.y);
            // Road one lies one tile from ramp one, in the direction GetDirectionNonAdjacent gives
            // for the pair (ramp two, ramp one); road two mirrors this with the ramps swapped.
            byte roadOneDirection = Tile.GetDirectionNonAdjacent(rampTiles.y, rampTiles.x);
            byte roadTwoDirection = Tile.GetDirectionNonAdjacent(rampTiles.x, rampTiles.y);
            int roadOneTile = Tile.Move(rampTiles.x, (Direction)roadOneDirection);
            int roadTwoTile = Tile.Move(rampTiles.y, (Direction)roadTwoDirection);
            this.roadOnePos = Tile.GetPosition(roadOneTile);
            this.roadTwoPos = Tile.GetPosition(roadTwoTile);
            // New data is two-way with no direction; BridgeDataHelper overwrites both fields
            // afterward for one-way ramps.
            this.oneWayDirection = 0;
            this.tierType = ConnectivityNetworkTierType.TwoWay;
            this.tier = tier;
        }

        public double CalculateCost()
        {
            // Returns a cost of 0 when the network name is unknown or the network has no
            // TunnelBridgeModule. The ramp positions are turned back into tile indices for the
            // module.
            ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(this.networkName);
            if (network)
            {
                TunnelBridgeModule module = network.realityLayer.GetModule<TunnelBridgeModule>();
                if (module)
                {
                    return module.CalculateWormholeCost(Tile.GetIndex((Vector3)this.rampOnePos), Tile.GetIndex((Vector3)this.rampTwoPos), WormholeType.BRIDGE);
                }
            }
            return 0.0;
        }

        public bool Equals(BridgeData other)
        {
            // Equality uses only the network name and the two ramp positions. Road positions, tier
            // and one-way fields take no part, and GetHashCode hashes the same three fields to
            // match.
            return string.Equals(this.networkName, other.networkName) && this.rampOnePos.Equals(other.rampOnePos) && this.rampTwoPos.Equals(other.rampTwoPos);
        }

        public override bool Equals(object obj)
        {
            return obj != null && (obj is BridgeData && this.Equals((BridgeData)obj));
        }

        public override int GetHashCode()
        {
            // A null name hashes as 0, and each step multiplies by 397 and XORs in the next field.
            return ((((this.networkName != null) ? this.networkName.GetHashCode() : 0) * 397 ^ this.rampOnePos.GetHashCode()) * 397 ^ this.rampTwoPos.GetHashCode());
        }

        public string networkName;

        public SerializableVector3 rampOnePos;

        public SerializableVector3 rampTwoPos;

        public SerializableVector3 roadOnePos;

        public SerializableVector3 roadTwoPos;

        public byte oneWayDirection;

        public ConnectivityNetworkTierType tierType;

        public byte tier;
    }
    public class BridgeDataHelper
    {
        public BridgeDataHelper()
        {
            // A helper built before the ConnectivityNetworkManager exists stays empty until
            // RefreshNetworks is called again.
            this.RefreshNetworks();
        }
        public void RefreshNetworks()
        {
            // Both caches are cleared first, so networks and modules removed since the last
            // refresh are dropped.
            this._connectivityNetworks.Clear();
            this._bridgeModules.Clear();
            if (!ManagerBehaviour<ConnectivityNetworkManager>.instance)
            {
                return;
            }
            foreach (string networkName in ManagerBehaviour<ConnectivityNetworkManager>.instance.networks.Keys)
            {
                ConnectivityNetwork connectivityNetwork = ManagerBehaviour<ConnectivityNetworkManager>.instance.networks[networkName];
                this._connectivityNetworks.Add(connectivityNetwork);
                TunnelBridgeModule module = connectivityNetwork.realityLayer.GetModule<TunnelBridgeModule>();
                if (module)
                {
                    // Only networks that have a TunnelBridgeModule add a module, and
                    // GetDataForTile searches just these.
                    this._bridgeModules.Add(module);
                }
            }
        }

        public List<BridgeData> GetDataForTile(int tile)
        {
            // Returns an empty pooled list when no cached module has a bridge segment on the tile.
            // Otherwise it holds one entry per module that matches.
            List<BridgeData> bridges = ListPool<BridgeData>.Get();
            foreach (TunnelBridgeModule tunnelBridgeModule in this._bridgeModules)
            {
                ConnectivityNetwork network = tunnelBridgeModule.network;
                Int2 rampTiles;
                if (tunnelBridgeModule.TryGetBridgeBySegment(tile, out rampTiles))
                {
                    int rampOneTile = rampTiles.x;
                    // Tier is read at ramp one's tile and defaults to 0 when the network has no
                    // TierModule.
                    byte tier = 0;
                    TierModule tierModule = network.realityLayer.GetModule<TierModule>();
                    if (tierModule)
                    {
                        tier = tierModule.GetTier(rampOneTile);
                    }
                    BridgeData bridgeData = new BridgeData(network.networkName, rampTiles, tier);
                    int layer = 0;
                    OneWayTraversabilityModule oneWayModule = network.realityLayer.GetModule<OneWayTraversabilityModule>();
                    // One-way state is read only at ramp one on layer 0. A match turns the
                    // constructor's two-way default into one-way with that direction.
                    if (oneWayModule != null && oneWayModule.IsOneWayTile(rampOneTile, layer))
                    {
                        bridgeData.oneWayDirection = oneWayModule.GetOneWayDirection(rampOneTile, layer);
                        bridgeData.tierType = ConnectivityNetworkTierType.OneWay;
                    }
                    bridges.Add(bridgeData);
                }
            }
            return bridges;
        }
        private List<ConnectivityNetwork> _connectivityNetworks = new List<ConnectivityNetwork>();
        private List<TunnelBridgeModule> _bridgeModules = new List<TunnelBridgeModule>();
    }
}
