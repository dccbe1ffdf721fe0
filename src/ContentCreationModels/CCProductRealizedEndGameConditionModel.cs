/*
 * Builds a ProductSoldEndGameCondition from JSON. The product is resolved by name, and the amount
 * and description are copied.
 */
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(ProductSoldEndGameCondition))]
    public class CCProductRealizedEndGameConditionModel : CCSingleSOModel<ProductSoldEndGameCondition>
    {
        public string product;
        /// <summary>
        /// When the JSON omits amount, it defaults to 1.
        /// </summary>
        public int amount = 1;

        public string description;

        public override void LoadData()
        {
            obj.product = ContentCreationUtil.ResolveGameDataAsset<ProductDefinition>(product);
            obj.amount = amount;
            obj.description = description;
        }
    }
}
