/*
 * A resource node that cannot be harvested until a countdown in days reaches zero. The node
 * subscribes to the time manager's day-end event, decrements the counter each day, then
 * unsubscribes and raises OnConstructionCompleted. The counter is saved in spawnTime and restored
 * on load.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BelnoTor
{
    public class ResourceNodeConstructable : ResourceNodeDemolishable
    {
        [System.Serializable]
        public class ConstructionCompletedEvent : UnityEvent<ResourceNode>
        {
        }

        [Header("Constructable")]
        public GamePeriod constructTime;

        public ConstructionCompletedEvent OnConstructionCompleted;

        /// <summary>
        /// -1 means the countdown has not started. LoadSavegameData sets the counter before base
        /// loading calls Initialize, so a loaded node neither restarts the count nor subscribes
        /// twice.
        /// </summary>
        private int _constructDays = -1;

        public override bool canBeHarvested => _constructDays <= 0;

        public override void Initialize(int tileIndex)
        {
            if (_constructDays == -1)
            {
                _constructDays = constructTime.CountDays();
                ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
            }

            base.Initialize(tileIndex);
        }

        public override void LoadSavegameData(SavegameResourceNodeData data)
        {
            _constructDays = data.spawnTime;

            if (!canBeHarvested)
            {
                ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
            }

            base.LoadSavegameData(data);
        }

        public override SavegameResourceNodeData GetSaveData()
        {
            var data = base.GetSaveData();
            data.spawnTime = _constructDays;

            return data;
        }

        private void OnDayEnd(GameDate gd)
        {
            // With a construct time of 3 days, the third day end brings the counter to 0, and the
            // node unsubscribes and completes.
            if (--_constructDays <= 0)
            {
                ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
                OnConstructionCompleted.Invoke(this);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes only while still counting; after completion the handler is already
            // removed.
            if (!canBeHarvested && ManagerBehaviour<TimeManager>.instance)
            {
                ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
            }
        }
    }
}
