using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	/// <summary>
	/// Option screen for scenarios; every option gets a difficulty-style description.
	/// </summary>
	public class ScenarioOptionsUI : ConfigurableOptionsUI
	{
		public Localizations localizations;
		public GameMode scenarioGameMode;

		protected override OptionDescriptionModel GetDescription(NewGameOption option)
		{
			// The false flag is passed to every option unchanged.
			return new DifficultyOptionDescriptionModel(option.displayName, option.description, false);
		}

		[Serializable]
		[LocalizedType]
		public class Localizations
		{
			[Header("Generic")]
			public string enabled;
			public string disabled;
			public string eventsCategoryName;

			[Serializable]
			[LocalizedType]
			public class Option
			{
				public string name;
				[TextArea]
				public string description;

				public Option(string name)
				{
					this.name = name;
				}
			}

			[Serializable]
			[LocalizedType]
			public class EnumOption : Option
			{
				public string[] values;

				public EnumOption(string name) : base(name)
				{
				}
			}
		}
	}
}
