namespace BelnoTor
{
	/// <summary>
	/// A new-game option edited in its own view, opened by a button.
	/// </summary>
	public interface IScenarioOptionExpandable
	{
		string buttonText { get; }

		INewGameOptionExpandableViewModel GetExpandableViewModelPrefab();
	}
}
