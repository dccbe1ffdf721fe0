/*
 * A map resource node that owns the remaining amount on one tile, unless it belongs to a
 * ResourceSite, which then supplies the amount and handles mining. Initialize records the node in
 * the world's per-tile array, sets up visuals, rolls a starting amount for the current difficulty
 * and inserts the node into the spatial collection. A harvester can reserve the node, and mining
 * lowers the amount, clamped to the range from zero to the initial amount. Static Create spawns a
 * node from a prefab after a tile block check, and Remove reverses the tile slot and block flags
 * before destroying the node.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
    public class ResourceNode : MonoBehaviour, IMineable
    {
        /// <summary>
        /// Set by Create to the asset the node was instantiated from; the tooltip caster compares
        /// this reference against its validNodes list.
        /// </summary>
        public ResourceNode prefab;

        [GameDataObjectProperty(typeof(ProductDefinition))]
        public ProductDefinition resourceProduct;

        [FormerlySerializedAs("cost")]
        public double buildCost = 100;

        [FormerlySerializedAs("canBeMinedIfDepleted")]
        public bool canBeHarvestedIfDepleted;

        public ResourceNodeGeneration generation;

        public ResourceNodeVisuals visuals;

        public GameObject labelPrefabOverride;

        [GameDataObjectProperty(typeof(AudioEvent))]
        public AudioEvent buildAudioEvent;

        private bool _isDestroyed;

        public Harvester reserver { get; private set; }

        public bool reserved => reserver != null;

        public virtual bool canBeHarvested => true;

        /// <summary>
        /// Caps the clamp in MineResource, so the amount can never rise above the starting roll.
        /// </summary>
        private int _initialAmount;
        protected int _resourceAmount;
        protected ResourceSite _site;

        public System.Action<Harvester> OnReserved;
        public System.Action<ResourceNode> OnRemoved;

        /// <summary>
        /// Moves the amount-change subscription to the new site, so only the current site's changes
        /// are forwarded. Assigning the same site returns early, which avoids subscribing twice.
        /// </summary>
        public ResourceSite resourceSite
        {
            get { return _site; }
            set
            {
                if (_site == value)
                {
                    return;
                }

                if (_site != null)
                {
                    _site.resourceAmountChanged -= OnSiteResourceAmountChanged;
                }

                _site = value;

                if (_site != null)
                {
                    _site.resourceAmountChanged += OnSiteResourceAmountChanged;
                }
            }
        }

        /// <summary>
        /// Guarded because ResourceNodeDemolishable calls this directly before Unity calls it again
        /// after Destroy.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_isDestroyed)
            {
                return;
            }

            visuals?.Clear();

            All?.Remove(this);

            _isDestroyed = true;
        }

        /// <summary>
        /// Subclasses may replace the rolled amount afterwards, as LoadSavegameData does.
        /// </summary>
        public virtual void Initialize(int tileIndex)
        {
            World.ResourceNodes.resourceNodes[tileIndex] = this;

            visuals.Initialize(this, tileIndex);

            _initialAmount = generation.GetInitialAmount(ManagerBehaviour<GameParametersManager>.instance.difficulty.resourceDifficultyIndex);
            _resourceAmount = _initialAmount;

            All.Insert(this);
        }

        public virtual void OnBuiltOnTop(Building building)
        {
            visuals.BuiltOnTop(building);
        }

        public virtual void HarvesterDemolished(Building building)
        {
            visuals.DemolishedOnTop(building);
        }

        /// <summary>
        /// A conflicting reservation is logged, but the new harvester still replaces the old one.
        /// </summary>
        public void Reserve(Harvester reserver)
        {
            if (reserved)
            {
                if (this.reserver != reserver)
                {
                    Debug.LogError("Trying to reserve a " + resourceProduct.productName +
                             " that has already been reserved by another harvester");
                }
            }

            this.reserver = reserver;

            if (OnReserved != null)
                OnReserved.Invoke(this.reserver);
        }

        public virtual SavegameResourceNodeData GetSaveData()
        {
            return new SavegameResourceNodeData
            {
                index = Tile.GetIndex(transform.position),
                remainingResource = _resourceAmount,
                initialResource = _initialAmount
        };
        }

        private void OnResourceAmountChanged()
        {
            if (resourceAmountChanged != null)
            {
                resourceAmountChanged(this, _resourceAmount);
            }
        }

        private void OnSiteResourceAmountChanged(IMineable mineable, int amount)
        {
            OnResourceAmountChanged();
        }

        /// <summary>
        /// Initialize still rolls an amount, which advances the deterministic random, before the
        /// saved values overwrite it.
        /// </summary>
        public virtual void LoadSavegameData(SavegameResourceNodeData data)
        {
            Initialize(data.index);

            _initialAmount = data.initialResource;
            _resourceAmount = data.remainingResource;
        }

        public void OnDrawGizmosSelected()
        {
            if (reserved)
            {
                Gizmos.DrawCube(transform.position, Vector3.one);
                Gizmos.DrawLine(transform.position + Vector3.up * 0.5f, reserver.transform.position + Vector3.up * 0.5f);
                Gizmos.DrawCube(reserver.transform.position, Vector3.one);
            }
        }

        #region IMineable implementation

        /// <summary>
        /// A site's shared amount takes precedence over this node's own amount.
        /// </summary>
        public int resourceAmount => _site?.resourceAmount ?? _resourceAmount;

        public event ResourceAmountChangedEventHandler resourceAmountChanged;

        /// <summary>
        /// Infinite resources return true with no change. Otherwise, with 30 left: mining 20 leaves
        /// 10 and returns false (10 &lt; 20) unless depleted harvesting is allowed. Mining 40
        /// clamps to 0, runs OnDepleted and then still raises the change event.
        /// </summary>
        public bool MineResource(int amount)
        {
            if (ManagerBehaviour<GameParametersManager>.instance.difficulty.infiniteResources)
            {
                return true;
            }

            if (_site != null)
            {
                return _site.MineResource(amount);
            }

            _resourceAmount = Mathf.Clamp(resourceAmount - amount, 0, _initialAmount);
            if (_resourceAmount <= 0)
            {
                OnDepleted();
            }

            OnResourceAmountChanged();

            return canBeHarvestedIfDepleted || _resourceAmount >= amount;
        }

        /// <summary>
        /// Nodes that allow depleted harvesting stay on the map with zero amount.
        /// </summary>
        public void OnDepleted()
        {
            if (!canBeHarvestedIfDepleted)
            {
                Remove(this);
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Get all resource nodes.
        /// </summary>
        public static ISpatialCollection2D<ResourceNode> All => ManagerBehaviour<World>.instance?.resourceNodes.resourceNodeQuadTree;

        /// <summary>
        /// Restores a node from save data without checking blocks or replacing an existing node,
        /// and parents it after instantiation.
        /// </summary>
        public static void Create(ResourceNode prefab, SavegameResourceNodeData savegame)
        {
            ResourceNode node = Instantiate(prefab, World.Pos(savegame.index), Quaternion.identity);

            node.prefab = prefab;
            node.transform.parent = GetModelFolder(prefab.name);

            node.LoadSavegameData(savegame);
        }

        public static ResourceNode Create(ResourceNode prefab, int tileIndex)
        {
            if (!prefab)
            {
                throw new System.ArgumentNullException();
            }

            // Water-spawning nodes ignore the Rails and Other block reasons.
            var blockReasonMask = prefab.generation.canSpawnOnWater ?
                BlockReason.Building | BlockReason.ResourceNode | BlockReason.BlockResourceNode :
                BlockReason.Building | BlockReason.Rails | BlockReason.ResourceNode | BlockReason.BlockResourceNode | BlockReason.Other;

            if (World.Block.IsBlocked(tileIndex, blockReasonMask))
            {
                return null;
            }

            // The prefab's block flag is set before any node on the tile is replaced. Destroy is
            // deferred, and Initialize then overwrites the tile slot with the new node.
            World.Block.blocked[tileIndex] |= prefab.generation.blockReason;

            var node = All.Get(tileIndex);
            if (node != null)
            {
                Destroy(node.gameObject);
            }

            node = Instantiate(prefab, World.Pos(tileIndex), Quaternion.identity, GetModelFolder(prefab.name));
            node.prefab = prefab;
            node.Initialize(tileIndex);

            return node;
        }

        private static Transform folder => SceneFolders.GetFolder("ResourceNodesFolder");

        /// <summary>
        /// Groups nodes under one child folder per prefab name, created the first time that name is
        /// used.
        /// </summary>
        private static Transform GetModelFolder(string name)
        {
            var group = folder.Find(name);
            if (group == null)
            {
                group = new GameObject(name)
                {
                    transform =
                    {
                        parent = folder,
                        localRotation = Quaternion.identity,
                        localPosition = Vector3.zero
                    }
                }.transform;
            }

            return group;
        }

        /// <summary>
        /// Clears only this node's own block bits, leaving other reasons on the tile in place. The
        /// site and OnRemoved listeners are notified before the object is destroyed.
        /// </summary>
        public static void Remove(ResourceNode node)
        {
            int index = Tile.GetIndex(node.transform.position);

            World.ResourceNodes.resourceNodes[index] = null;
            World.Block.blocked[index] &= ~node.generation.blockReason;

            if (node.resourceSite != null)
            {
                node.resourceSite.RemoveNode(node);
            }

            if (node.OnRemoved != null)
            {
                node.OnRemoved.Invoke(node);
            }

            Destroy(node.gameObject);
        }
        #endregion
    }
}
