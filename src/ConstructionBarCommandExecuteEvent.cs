namespace BelnoTor
{
	/// <summary>
	/// Dispatched by ConstructionBar after a command ran.
	/// </summary>
	public struct ConstructionBarCommandExecuteEvent
	{
		public readonly ConstructionBarCommand command;

		public ConstructionBarCommandExecuteEvent(ConstructionBarCommand command)
		{
			this.command = command;
		}
	}
}
