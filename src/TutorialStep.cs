namespace BelnoTor
{
	/// <summary>
	/// One step of a tutorial asset, in the order the steps run.
	/// </summary>
	[System.Serializable]
	public class TutorialStep
	{
	}
}
