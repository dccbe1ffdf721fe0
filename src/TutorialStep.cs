namespace BelnoTor
{
	/// <summary>
	/// One step of a tutorial asset, in the order the steps run: the objective the player must
	/// complete.
	/// </summary>
	[System.Serializable]
	public class TutorialStep
	{
		public TutorialObjective objective;
	}
}
