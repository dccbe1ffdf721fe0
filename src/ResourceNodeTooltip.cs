/*
 * A hover tooltip for one resource node, built by putting the node's name and current amount into
 * a format string. The text is cached until it is marked dirty. While this component owns the open
 * tooltip, amount changes on the node rebuild the text and push it to the shared tooltip.
 */
using System.Text;
using UnityEngine;

namespace BelnoTor
{
    public class ResourceNodeTooltip : MonoBehaviour
    {
        private StringBuilder _tooltipBuilder = new StringBuilder();

        [TextArea]
        [Tooltip("Tooltip Format- %n: Resource Name- %a: Resource Amount")]
        public string tooltipFormat = "%n - %a";

        [TextArea]
        [Tooltip("Tooltip Format- %n: Resource Name- %a: Resource Amount")]
        public string infiniteResourcesTooltipFormat = "%n";

        private const string NAME_FORMAT_PARAM = "%n";
        private const string AMOUNT_FORMAT_PARAM = "%a";

        private LazyComponentRef<ResourceNode> _resource;
        private string _resourceName;

        private bool _isTooltipOwner;

        private string _tooltip;

        private ResourceNode resource => _resource.Get(this);

        /// <summary>
        /// Upper-cased once and cached; an empty result is recomputed on the next read.
        /// </summary>
        private string resourceName => string.IsNullOrEmpty(_resourceName) ? (_resourceName = resource.resourceProduct.productName.ToUpper()) : _resourceName;

        private int resourceAmount => resource.resourceAmount;

        public void SetTooltipVisibility(bool tooltipVisible)
        {
            if (tooltipVisible)
            {
                // Clears the cache so opening always shows the current amount.
                MarkDirty();
                SimpleTooltip.OpenTooltip(GetTooltipText(), transform);
            }
            else
            {
                SimpleTooltip.CloseTooltip();
            }

            // Ownership is what lets amount changes update the tooltip text.
            _isTooltipOwner = tooltipVisible;
        }

        private string GetTooltipText()
        {
            // Rebuilds only when the cache is empty, so the amount shown stays stale until
            // MarkDirty.
            if (string.IsNullOrEmpty(_tooltip))
            {
                _tooltip = BuildTooltip();
            }

            return _tooltip;
        }

        private string BuildTooltip()
        {
            _tooltipBuilder.Clear();
            // The format is chosen on each build, e.g. "%n - %a" with COAL and 40 gives "COAL -
            // 40". The infinite format omits the amount by default.
            _tooltipBuilder.Append(GetTooltipFormat());

            _tooltipBuilder.Replace(NAME_FORMAT_PARAM, resourceName);
            _tooltipBuilder.Replace(AMOUNT_FORMAT_PARAM, resourceAmount.ToString());

            return _tooltipBuilder.ToString();
        }

        private string GetTooltipFormat()
        {
            return ManagerBehaviour<GameParametersManager>.instance.difficulty.infiniteResources ? infiniteResourcesTooltipFormat : tooltipFormat;
        }

        private void OnResourceAmountChanged(IMineable mineable, int resourceAmount)
        {
            // Ignores changes while another tooltip, or none, is showing.
            if (!_isTooltipOwner)
            {
                return;
            }

            MarkDirty();
            SimpleTooltip.instance.SetText(GetTooltipText());
        }

        private void MarkDirty()
        {
            _tooltip = null;
        }

        private void Awake()
        {
            // Requires a ResourceNode reachable through the lazy reference at Awake time.
            resource.resourceAmountChanged += OnResourceAmountChanged;
        }

        private void OnDestroy()
        {
            // Uses Unity's null check, since the node may already be destroyed.
            if (resource)
            {
                resource.resourceAmountChanged -= OnResourceAmountChanged;
            }
        }
    }
}
