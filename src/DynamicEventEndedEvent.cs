namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a dynamic world event ends, whether its objective was completed or its time
	/// ran out.
	/// </summary>
	public struct DynamicEventEndedEvent
	{
		public DynamicEventEndedEvent(DynamicWorldEvent dynamicWorldEvent, IWorldEventAgent agent)
		{
			this.dynamicWorldEvent = dynamicWorldEvent;
			this.agent = agent;
		}

		public readonly DynamicWorldEvent dynamicWorldEvent;

		public readonly IWorldEventAgent agent;
	}
}
