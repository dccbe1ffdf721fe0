/*
 * Turns a ScenarioDefinition into display rows: RegisterProperties empties the properties list and
 * appends one name/value ScenarioPropertyUIView per setting. Row names and the on/off words come
 * from the scenario localizations, and the word for none comes from the general ones. The list
 * object itself is kept and refilled in place, so anything holding properties sees the new rows.
 */
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Builds the list of settings shown for the selected scenario.
	/// </summary>
	public class ScenarioPropertiesViewFactory
	{
		private readonly ScenarioLocalizations _scenarioLocalizations;
		private readonly GeneralLocalizations _generalLocalizations;

		public List<ScenarioPropertyUIView> properties { get; } = new List<ScenarioPropertyUIView>();

		public ScenarioPropertiesViewFactory(ScenarioLocalizations scenarioLocalizations, GeneralLocalizations generalLocalizations)
		{
			_scenarioLocalizations = scenarioLocalizations;
			_generalLocalizations = generalLocalizations;
		}

		/// <summary>
		/// Replaces the list with the settings of the definition.
		/// </summary>
		public void RegisterProperties(ScenarioDefinition definition)
		{
			Clear();
			ScenarioLocalizations.Properties names = _scenarioLocalizations.properties;
			// Map size, seed and rival rows appear only with world parameters, so a definition
			// without them yields four rows instead of seven.
			if (definition.worldParameters != null)
			{
				Add(names.mapSize, definition.worldParameters.size.ToString());
				Add(names.seed, definition.worldParameters.seed.ToString());
				Add(names.rivals, definition.worldParameters.aiCount.ToString());
			}
			ScenarioParameters parameters = definition.scenarioParameters;
			Add(names.demolishing, OnOff(parameters.demolishing));
			Add(names.bankruptcy, OnOff(parameters.bankruptcy));
			Add(names.loans, OnOff(parameters.loans));
			// A null and an empty restricted list both show the localized none, while three
			// restricted buildings show 3.
			int restricted = parameters.restrictedBuildings?.Length ?? 0;
			Add(names.restrictedBuildings, restricted > 0 ? restricted.ToString() : _generalLocalizations.ui.none);
		}

		public void Clear()
		{
			properties.Clear();
		}

		private void Add(string name, string value)
		{
			properties.Add(new ScenarioPropertyUIView { name = name, value = value });
		}

		private string OnOff(bool value)
		{
			return value ? _scenarioLocalizations.properties.enabled : _scenarioLocalizations.properties.disabled;
		}
	}
}
