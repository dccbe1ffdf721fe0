/*
 * Holds a scenario's per-game objective and constraint state as three arrays of polymorphic data
 * objects. Each array is written to savegames and JSON together with the concrete type of each
 * entry.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace BelnoTor
{
	[Serializable]
	[SavegameSpecialSerialized]
	public class ScenarioData
	{
		[JsonConverter(typeof(PolymorphicJsonConverter))]
		[SavegameSerialized]
		public IScenarioObjectiveData[] objectivesData;

		[JsonConverter(typeof(PolymorphicJsonConverter))]
		[SavegameSerialized]
		public IScenarioConstraintData[] constraintsData;

		[JsonConverter(typeof(PolymorphicJsonConverter))]
		[SavegameSerialized]
		public IScenarioConstraintData[] globalConstraintsData;
		
		/// <summary>
		/// Copies each entry through its own Clone, so the copy gets new arrays; a null array stays
		/// null.
		/// </summary>
		public ScenarioData Clone()
		{
			return new ScenarioData
			{
				objectivesData = objectivesData?.Select(d => d.Clone()).ToArray(),
				constraintsData = constraintsData?.Select(d => d.Clone()).ToArray(),
				globalConstraintsData = globalConstraintsData?.Select(d => d.Clone()).ToArray()
			};
		}

		public void Clear()
		{
			objectivesData = null;
			constraintsData = null;
			globalConstraintsData = null;
		}
	}
}
