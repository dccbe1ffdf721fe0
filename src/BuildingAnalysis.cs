using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Building component that collects figures about the building for the panels; found through Building.analysis.
	/// Each analysis item keeps the values logged for it with the day they were logged.
	/// </summary>
	public class BuildingAnalysis : BuildingBehaviour
	{
		private readonly Dictionary<AnalysisItemDefinition, List<KeyValuePair<GameDate, float>>> _items = new Dictionary<AnalysisItemDefinition, List<KeyValuePair<GameDate, float>>>();

		/// <summary>
		/// Starts keeping values for the item.
		/// </summary>
		public void InitializeAnalysisItemDefUsage(AnalysisItemDefinition itemDefinition)
		{
			if (!_items.ContainsKey(itemDefinition))
			{
				_items.Add(itemDefinition, new List<KeyValuePair<GameDate, float>>());
			}
		}

		/// <summary>
		/// Logs a value of the item for today; items not started with InitializeAnalysisItemDefUsage
		/// are not kept.
		/// </summary>
		public void LogAnalysisData(AnalysisItemDefinition itemDefinition, float value)
		{
			if (itemDefinition != null && _items.TryGetValue(itemDefinition, out List<KeyValuePair<GameDate, float>> values))
			{
				values.Add(new KeyValuePair<GameDate, float>(ManagerBehaviour<TimeManager>.instance.today, value));
			}
		}
	}
}
