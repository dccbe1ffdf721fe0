/*
 * Node visuals that show the under-construction variation category until a constructable node
 * finishes. When construction completes, they clear and re-initialise with no category set. Nodes
 * that are not constructable keep the under-construction category.
 */
using UnityEngine;

namespace BelnoTor
{
    public class ResourceNodeConstructableVisuals : ResourceNodeVisuals
    {
        [GameDataObjectProperty(typeof(VariationCategory))]
        public VariationCategory beingConstructedVisualizationsCategory;

        private int _tileIndex;

        public override void Initialize(ResourceNode node, int tileIndex)
        {
            _tileIndex = tileIndex;
            // Set before base.Initialize, so the first build of the visuals uses it.
            visualizationsCategory = beingConstructedVisualizationsCategory;

            if (node is ResourceNodeConstructable)
            {
                var constructable = (ResourceNodeConstructable)node;
                if (!constructable.canBeHarvested)
                {
                    constructable.OnConstructionCompleted.AddListener(ConstructionCompleted);
                }
                else
                {
                    visualizationsCategory = null;
                }
            }

            base.Initialize(node, tileIndex);
        }

        /// <summary>
        /// The completion event passes only the node, so the tile index stored at Initialize is
        /// reused here.
        /// </summary>
        private void ConstructionCompleted(ResourceNode node)
        {
            Clear();
            visualizationsCategory = null;
            base.Initialize(node, _tileIndex);
        }
    }
}
