namespace BelnoTor
{
	/// <summary>
	/// A settlement component told once the settlement's initial build is done (or skipped).
	/// </summary>
	public interface IPostInitialBuildParticipant
	{
		void OnInitialBuildCompleted();
	}
}
