/*
 * Tag asset type for products, saved under the productTags data type.
 */
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/Product/Tag")]
    [SavegameGameDataObject(gameDataType = "productTags")]
    public class ProductTag : Tag<ProductTag>
    {
    }
}
