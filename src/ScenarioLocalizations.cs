namespace BelnoTor
{
	/// <summary>
	/// Texts of the scenario screens.
	/// </summary>
	[System.Serializable]
	[LocalizedType]
	public class ScenarioLocalizations
	{
		[System.Serializable]
		[LocalizedType]
		public class Warnings
		{
			public string differentModule;
			public string missingModule;
		}

		public Warnings warnings;
	}
}
