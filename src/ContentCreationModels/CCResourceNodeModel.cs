/*
 * Builds a resource node entity from JSON on top of the container GameObject. LoadData adds a
 * highlight component and a text tooltip to that container. It sets the tooltip text to
 * displayName and resolves the node's product by name through GameData. Construct has to run first
 * so that go exists.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(ResourceNode))]
    [CCMValidationSkip]
    public class CCResourceNodeModel : CCGameObjectEntityModel<ResourceNode>
    {
        public string displayName;
        public string product;
        public bool canBeConstructed;
        public bool canBeDemolished = true;
        public double constructCost;
        public double demolishCost = 100;
        
        public string[] rootNodeVisualizations;
        public string[] visualVariations;

        public float randomizePositionMargin;
        public bool objectLabelAsRootNode = true;
        public bool randomizeRotation = true;
        public bool blockTile = true;
        public bool flattenTerrain = true;
        public float frequency = 2;
        public int minDensity = 3;
        public int maxDensity = 15;
        public int[] initialAmountMap;
        public bool needsSpaceAround = true;
        public bool canSpawnInLand = true;
        public bool canSpawnInWater;

        private HighlightedObject highlightedObject;

        private OpenSimpleTextTooltip tooltip;

        public override void LoadData()
        {
            // Both components go on the container itself, next to the ResourceNode component.
            highlightedObject = go.AddComponent<HighlightedObject>();
            tooltip = go.AddComponent<OpenSimpleTextTooltip>();
            // The tooltip shows the plain displayName string.
            tooltip.text = displayName;
            // product must name a ProductDefinition known to GameData.instance.
            obj.resourceProduct = GameData.instance.GetAsset<ProductDefinition>(product);
        }
    }
}
