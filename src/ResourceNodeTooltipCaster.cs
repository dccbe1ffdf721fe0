/*
 * Shows a tooltip for the resource node under the mouse, but only for nodes whose prefab appears
 * in validNodes. Work happens only when the mouse moves to a new tile. The text reports the amount
 * and, for reserved nodes, the reserving harvester's building name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelnoTor
{
    public class ResourceNodeTooltipCaster : ManagerBehaviour<ResourceNodeTooltipCaster>
    {
        [GameDataObjectProperty(typeof(ResourceNode))]
        public ResourceNode[] validNodes;

        public string unreservedTooltip;

        public string reservedTooltip;

        public Vector3 offset;

        private const string RESERVER_FORMAT_PARAM = "%r";
        private const string AMOUNT_FORMAT_PARAM = "%a";

        private int _currentTile;
        private ResourceNode _currentNode;
        
        public ResourceNode currentNode => _currentNode;

        private void Update()
        {
            // Skips all work until the mouse changes tile, so the text is not refreshed while the
            // mouse stays on one tile.
            if (_currentTile == MousePos.tileIndex)
            {
                return;
            }

            _currentTile = MousePos.tileIndex;

            // Over UI, the current node is dropped and nothing else happens.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                _currentNode = null;
                return;
            }

            if (_currentNode)
            {
                SimpleTooltip.CloseTooltip();
                _currentNode = null;
            }

            if (!Tile.IsValid(MousePos.tileIndex))
            {
                return;
            }

            _currentNode = ManagerBehaviour<World>.instance.resourceNodes.resourceNodes[MousePos.tileIndex];
            if (!_currentNode)
            {
                return;
            }

            // Matches by prefab reference, so only nodes spawned from a listed prefab get a
            // tooltip.
            if (!validNodes.ArrayContains(_currentNode.prefab))
            {
                _currentNode = null;
                return;
            }

            SimpleTooltip.OpenTooltip(GetTooltipText(_currentNode), _currentNode.transform, offset);
        }

        private string GetTooltipText(ResourceNode node)
        {
            // The reserver's name is upper-cased, or empty if there is none, e.g. "%r: %a" might
            // give "MINE: 40".
            return (node.reserved ? reservedTooltip : unreservedTooltip)
                .Replace(RESERVER_FORMAT_PARAM, node.reserver?.buildingName.ToUpper() ?? string.Empty)
                .Replace(AMOUNT_FORMAT_PARAM, node.resourceAmount.ToString());
        }
    }
}
