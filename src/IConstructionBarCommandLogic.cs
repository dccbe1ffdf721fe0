namespace BelnoTor
{
	/// <summary>
	/// How a registered construction bar command runs and is shown.
	/// </summary>
	public interface IConstructionBarCommandLogic
	{
		void Execute(ConstructionBarCommand command, bool fromHotkey);

		bool IsEnabled(ConstructionBarCommand command);

		bool IsActive(ConstructionBarCommand command);

		bool IsVisible(ConstructionBarCommand command);
	}
}
