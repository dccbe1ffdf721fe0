/*
 * Turns a product JSON into a ProductDefinition. Flags and name are copied, and category, tags,
 * icons, visual prefab and price formula are resolved from names. Several values land in
 * differently named fields, as the aliases on them record.
 */
using System.Linq;
using Newtonsoft.Json;
using Object = UnityEngine.Object;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(ProductDefinition))]
    public class CCProductDefinitionModel : CCSingleSOModel<ProductDefinition>
    {
        [CCMValidationFieldAlias("productName")]
        public string displayName;
        public string category;
        
        [CCMValidationFieldAlias("endGameProduct")]
        public bool isEndgameProduct;
        
        public bool disableContracts;
        
        /// <summary>
        /// tags defaults to an empty array, so the resolver receives an empty array rather than
        /// null when the JSON has no tags.
        /// </summary>
        public string[] tags = new string[0];
        public string icon;
        public string svgIcon;
        public string visualRepresentation;
        
        /// <summary>
        /// priceFormula names a Formula asset; obj.price stores the resolved Formula, not the
        /// string.
        /// </summary>
        [CCMValidationFieldAlias("price")]
        public string priceFormula;

        public override void LoadData()
        {
            obj.productName = displayName;
            obj.endGameProduct = isEndgameProduct;
            obj.disableContracts = disableContracts;
            // The tag names are resolved as ProductTag assets and collected into an array.
            obj.tags = ContentCreationUtil.ResolveGameDataAssets<ProductTag>(tags).ToArray();
            obj.category = ContentCreationUtil.ResolveGameDataAsset<DataCategory>(category);
            // icon is looked up among game data assets as a Sprite, whereas svgIcon and
            // visualRepresentation go through ResolveAsset.
            obj.icon = ContentCreationUtil.ResolveGameDataAsset<UnityEngine.Sprite>(icon);
            obj.svgIcon = ContentCreationUtil.ResolveAsset<SVGImporter.SVGAsset>(svgIcon);
            obj.visualRepresentation = ContentCreationUtil.ResolveAsset<UnityEngine.GameObject>(visualRepresentation);
            obj.price = ContentCreationUtil.ResolveGameDataAsset<Formula>(priceFormula);
        }
    }
}
