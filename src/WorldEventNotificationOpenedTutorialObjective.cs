/*
 * Completes once the player opens the notification for the configured world event. Activation
 * resets the flag and subscribes to the dispatcher, and each received event overwrites the flag
 * with whether its event data matches. Polling reports the flag, and OnCompleted unsubscribes.
 */
namespace BelnoTor
{
    [TutorialObjectiveName("World Event Notification Opened")]
    public class WorldEventNotificationOpenedTutorialObjective : TutorialObjective
    {
        public StaticWorldEventData eventData;
        
        public override bool pollingEnabled => true;

        private bool _completed;
        
        public override void OnActivated()
        {
            base.OnActivated();

            _completed = false;
            ManagerBehaviour<EventDispatcher>.instance.AddReceiver<WorldEventNotificationOpenedEvent>(this, CheckOpenedEvent);
        }

        public override void OnCompleted()
        {
            // Removal runs only while a dispatcher instance exists.
            if (ManagerBehaviour<EventDispatcher>.instance)
            {
                ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<WorldEventNotificationOpenedEvent>(this);
            }
            base.OnCompleted();
        }

        public override bool PollObjectiveCompleted()
        {
            return _completed;
        }

        private void CheckOpenedEvent(WorldEventNotificationOpenedEvent e)
        {
            // Assigns rather than only setting true, so the flag reflects the most recently opened
            // notification.
            _completed = e.eventData == eventData;
        }
    }
}
