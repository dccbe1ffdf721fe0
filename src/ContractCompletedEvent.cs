namespace BelnoTor
{
	/// <summary>
	/// Dispatched when an actor has delivered all a contract asks for.
	/// </summary>
	public struct ContractCompletedEvent
	{
		public ContractCompletedEvent(Contract contract, IActor actor)
		{
			this.contract = contract;
			this.actor = actor;
		}

		public readonly Contract contract;

		public readonly IActor actor;
	}
}
