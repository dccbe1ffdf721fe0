/*
 * A resource node removed by demolition, including when a building is placed on top of it.
 * Demolition by the local player records a stat, then removes the node and runs its destroy
 * cleanup at once.
 */
using UnityEngine;

namespace BelnoTor
{
    public class ResourceNodeDemolishable : ResourceNode, IDemolishable
    {
        [Header("Demolishable")]
        public Stat demolishStat;

        private LazyComponentRef<StandardDemolishableRenderer> _demolishableRenderer;

        public GameObject visualization => visuals.visualization;

        public bool requiresPopup => false;

        /// <summary>
        /// A demolish cost of 100 gives a refund of -100.
        /// </summary>
        public double refundAmount => -demolishCost;

        public string demolishSound => "DemolishTree";

        public double demolishCost = 100;

        public override void OnBuiltOnTop(Building building)
        {
            OnDemolish(building.buildingOwner);
        }

        /// <summary>
        /// Statically batched visuals act as their own renderer; otherwise a lazily fetched
        /// component is used.
        /// </summary>
        public IDemolishableRenderer demolishableRenderer => visuals.staticlyBatchResource ? (IDemolishableRenderer)visuals : _demolishableRenderer.Get(this);
        
        public void OnDemolish(IActor demolisher)
        {
            if (demolisher == Player.localPlayer && demolishStat != null)
            {
                demolishStat.SetValue(1);
            }

            // Remove queues Destroy, so OnDestroy is called directly to clear visuals and leave
            // the spatial collection now. The _isDestroyed guard stops a second run later.
            Remove(this);
            OnDestroy();
        }

        public void DestroyDemolishable()
        {
            demolishableRenderer.OnDisableHighlight();
        }

        Transform IDemolishable.transform => base.transform;
    }
}
