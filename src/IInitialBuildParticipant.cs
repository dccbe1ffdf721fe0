namespace BelnoTor
{
	/// <summary>
	/// A settlement component that requests buildings during the settlement's initial build;
	/// participants run in order of priority.
	/// </summary>
	public interface IInitialBuildParticipant
	{
		int priority { get; }

		void PerformInitialBuild(ActorBuildingQueue buildingQueue);
	}
}
