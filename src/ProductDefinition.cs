/*
 * A product asset that holds its name, price formula, tags, icons and category, and answers tag
 * queries for other game code. Tag lookups go through a Tagsonomy that is built from the tags
 * array the first time it is needed. After game data loads, an optional provider can replace the
 * serialized category, and the category property returns that replacement from then on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/Product/Definition")]
    [SavegameGameDataObject(gameDataType = "products")]
    [GameDataLoadedListener(2)]
    public class ProductDefinition : ScriptableObject, IGameDataObject, IGameDataLoadedListener
    {
        public float demandModifier = 1f;

        private Tagsonomy<ProductTag> _tagsonomy;

        [Tooltip("Cannot be sold. Global market will ignore it.")]
        public bool endGameProduct;

        public bool disableContracts;

		[System.NonSerialized]
		public int instanceId;

        [FormerlySerializedAs("ProductName")]
        public string productName;

        [SerializeField]
        [FormerlySerializedAs("category")]
        [GameDataObjectProperty(typeof(DataCategory), "productCategories")]
        private DataCategory _category = null;

        [GameDataObjectProperty(typeof(ProductDefinitionDataCategoryProvider))]
        public ProductDefinitionDataCategoryProvider categoryProvider = null;

        private DataCategory _categoryOverride;

        public string groupName => category?.categoryGroupName;

        public DataCategory category
        {
            // A non-null override from the provider always wins, so assigning category changes
            // only the serialized value and has no visible effect while an override is set.
            get { return (_categoryOverride != null) ? _categoryOverride : _category; }
            set { _category = value; }
        }

        public ProductCategory productCategory => category as ProductCategory;

        [GameDataObjectProperty(typeof(ProductTag))]
        public ProductTag[] tags = null;
        
        /// <summary>
        /// Built on first access and then kept, so changes to the tags array after the first lookup
        /// do not reach HasTag.
        /// </summary>
        private Tagsonomy<ProductTag> tagsonomy => _tagsonomy ?? (_tagsonomy = new Tagsonomy<ProductTag>(tags));

        public Sprite icon;
        public SVGImporter.SVGAsset svgIcon;

        public GameObject visualRepresentation;

        [GameDataObjectProperty(typeof(Formula))]
        public Formula price;

        public ProductDefinition SetVisualRepresentation(GameObject visualRepresentation)
        {
            this.visualRepresentation = visualRepresentation;
            return this;
        }

        public ProductDefinition SetIcon(Sprite icon)
        {
            this.icon = icon;
            return this;
        }

        public bool HasTag(ProductTag tag)
        {
            return tagsonomy.HasTag(tag);
        }

        /// <summary>
        /// Returns false for an empty list and stops at the first matching tag.
        /// </summary>
        public bool HasAnyTag(IList<ProductTag> tags)
        {
            for (var i = 0; i < tags.Count; i++)
            {
                if (HasTag(tags[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public void OnGameDataLoaded()
        {
            // The override is stored before UpdateAssetCategory runs, so any read of category
            // during that call already returns the provider's category.
            _categoryOverride = categoryProvider?.GetOverrideCategory(this);
            GameData.instance.UpdateAssetCategory(this);
			instanceId = GetInstanceID();
        }
    }
}
