namespace BelnoTor
{
	/// <summary>
	/// Fires the static world event for the local player, then completes on the first poll.
	/// </summary>
	[TutorialObjectiveName("Trigger World Event")]
	public class TriggerEventTutorialObjective : TutorialObjective
	{
		public StaticWorldEventData eventData;

		public override bool pollingEnabled => true;

		public override void OnActivated()
		{
			base.OnActivated();

			var worldEvents = Player.localPlayer.worldEvents;
			ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(eventData, worldEvents);
		}
		
		public override bool PollObjectiveCompleted()
		{
			// There is an assumption that this is only used when a world event was triggered, so as soon as there is life in the pipeline, consider this objective completed.
			return true;
		}
	}
}
