/*
 * Loads a region as a GameObject entity and links it to its regional building and settlement, both
 * resolved from asset names.
 */
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(Region))]
    public class CCRegionModel : CCGameObjectEntityModel<Region>
    {
        public string regionalBuilding;
        public string settlement;
        
        /// <summary>
        /// LoadData only resolves references; the container and the Region component come from
        /// Construct, which must run first.
        /// </summary>
        public override void LoadData()
        {
            obj.regionalBuilding = ContentCreationUtil.ResolveGameDataAsset<Building>(regionalBuilding);
            obj.settlement = ContentCreationUtil.ResolveGameDataAsset<Settlement>(settlement);
        }
    }
}
