/*
 * Loads a product tag from JSON. The names in impliedTags are resolved to other ProductTag assets,
 * and the onlyImplicit flag is copied.
 */
using System.Linq;
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(ProductTag))]
    public class CCProductTagModel : CCSingleSOModel<ProductTag>
    {
        public bool onlyImplicit;
        public string[] impliedTags;
    
        public override void LoadData()
        {
            // impliedTags has no initializer, so if the JSON leaves it out, null is passed to
            // ResolveGameDataAssets.
            obj.impliedTags = ContentCreationUtil.ResolveGameDataAssets<ProductTag>(impliedTags).ToArray();
            obj.onlyImplicit = onlyImplicit;
        }
    }
}
