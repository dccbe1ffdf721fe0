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

		/// <summary>
		/// Names of the settings listed for a selected scenario, and the texts of on and off.
		/// </summary>
		[System.Serializable]
		[LocalizedType]
		public class Properties
		{
			public string mapSize = "Map size";
			public string seed = "Seed";
			public string rivals = "Rival companies";
			public string demolishing = "Demolishing";
			public string bankruptcy = "Bankruptcy";
			public string loans = "Loans";
			public string restrictedBuildings = "Restricted buildings";
			public string enabled = "On";
			public string disabled = "Off";
		}

		public Warnings warnings;

		public Properties properties = new Properties();
	}
}
