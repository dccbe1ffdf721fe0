/*
 * This keeps a list of resource nodes near this object, sorted by distance, and draws green gizmo
 * cubes on at most MaxNodeCount of the nearest ones. Update redoes the search only when the object
 * moves onto a different tile. OnDrawGizmos walks the sorted list and skips destroyed nodes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BelnoTor
{
    public class ResourceHighlight : MonoBehaviour
    {
        public float Range;
        public int MaxNodeCount;
        private readonly List<ResourceNode> _inRange = new List<ResourceNode>();
        private readonly List<ResourceNode> _selected = new List<ResourceNode>();

        /// <summary>
        /// Starting at -1 ensures the first Update always runs the search.
        /// </summary>
        private int _lastIndex = -1;
        
        void Update()
        {
            var index = Tile.GetIndex(transform.position);
            if (_lastIndex == index) return;
            
            _inRange.Clear();
            _lastIndex = index;
         
            //Filter
            SpatialCollectionExt.SearchObjects(ResourceNode.All, index, Range, _inRange);
            _inRange.Sort(CompareNode);
        }

        private int CompareNode(ResourceNode resourceNode, ResourceNode node)
        {
            // Null entries sort before every live node. Live nodes are ordered by distance to this
            // object, nearest first.
            if (resourceNode == null)
            {
                if (node == null)
                    return 0;
                else
                    return -1;
            }

            if (node == null)
                return 1;

            float aDist = Vector3.Distance(resourceNode.transform.position, transform.position);
            float bDist = Vector3.Distance(node.transform.position, transform.position);
 
            if (aDist > bDist) return 1;
            if (aDist < bDist) return -1;
            return 0;
        }

        void OnDrawGizmos()
        {
            UnityEngine.Gizmos.color = Color.green;
            _selected.Clear();
            for (var i = 0; i < _inRange.Count; i++)
            {
                // If MaxNodeCount is zero or negative, no cubes are drawn.
                if (_selected.Count >= MaxNodeCount)
                {
                    break;
                }

                var node = _inRange[i];
                // A destroyed node does not count toward MaxNodeCount, so the next live node takes
                // its place.
                if (node == null) continue;
                Gizmos.DrawCube(node.transform.position, Vector3.one);
                _selected.Add(node);
            }
        }

    }
}
