/*
 * Converts a recipe JSON into a Recipe. Flags, duration and title are copied, and ingredient and
 * result entries become ProductLists through CCProductSubModel. Required modules and the icon are
 * resolved by name.
 */
using System.Linq;
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(Recipe))]
    public class CCRecipeModel : CCSingleSOModel<Recipe>
    {
        public bool excludeInRecipeGraph;
        public float gameDays;
        public bool usedByWaterResourceHarvester;
        public string[] requiredModules;
        public string[] requiredResourceNodeProducts;
        
        /// <summary>
        /// The aliases name obj.Title and obj.SvgIcon, the fields where these two values are
        /// stored.
        /// </summary>
        [CCMValidationFieldAlias("Title")]
        public string displayName;
        
        [CCMValidationFieldAlias("SvgIcon")]
        public string svgIcon;
        
        public CCProductSubModel[] ingredients;

        public CCProductSubModel[] result;

        public override void LoadData()
        {
            obj.excludeInRecipeGraph = excludeInRecipeGraph;
            obj.gameDays = gameDays;
            obj.Title = displayName;
            obj.usedByWaterResourceHarvester = usedByWaterResourceHarvester;
            
            // If ingredients or result is omitted, obj keeps its existing list; if present, it is
            // replaced with a new ProductList built from the entries in order.
            if (ingredients != null)
            {
                obj.ingredients = new ProductList(ingredients.Select(i => i.Get()));
            }
            if (result != null)
            {
                obj.result = new ProductList(result.Select(i => i.Get()));
            }
            // requiredModules holds Building asset names, resolved into an array.
            obj.requiredModules = ContentCreationUtil.ResolveGameDataAssets<Building>(requiredModules).ToArray();
            obj.SvgIcon = ContentCreationUtil.ResolveAsset<SVGImporter.SVGAsset>(svgIcon);
        }
    }
    
    /// <summary>
    /// One product entry of a recipe, given as a product asset name plus a count.
    /// </summary>
    public class CCProductSubModel
    {
	    public string productName;
	    public int amount;

	    /// <summary>
	    /// Resolves productName to its ProductDefinition on each call and pairs it with amount; for
	    /// example, an entry with amount 2 gives a Product whose amount is 2.
	    /// </summary>
	    public Product Get()
	    {
		    return new Product()
		    {
			    amount = amount, _definition = ContentCreationUtil.ResolveGameDataAsset<ProductDefinition>(productName)
		    };
	    }
    }
}
