/*
 * Authoring data for a scenario: objective and constraint pairs evaluated by shared index, global
 * constraints, the win mode, permanent world events, build restrictions and rule switches.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace BelnoTor
{
	[Serializable]
	[SavegameGameDataObject(gameDataType = "scenarios")]
	[LocalizedType]
	public class ScenarioParameters
	{

		public string scenarioName;
		
		[TextArea]
		public string scenarioDescription;
		
		/// <summary>
		/// A pair is instantiated and evaluated only when both of its members are set.
		/// </summary>
		public ObjectiveConstraintPair[] objectives;
		[GameDataObjectProperty(typeof(ScenarioConstraint))]
		public ScenarioConstraint[] constraints;

		/// <summary>
		/// When true, completing any one Normal objective wins; otherwise all Normal objectives are
		/// needed.
		/// </summary>
		public bool winOneMode;
		
		public ScenarioWorldEvent[] permanentEvents;
		
		[GameDataObjectProperty(typeof(Building))]
		public Building[] restrictedBuildings;
		
		[GameDataObjectProperty(typeof(BuildingTag))]
		public BuildingTag[] restrictedTags;
		
		[GameDataObjectProperty(typeof(DataCategory))]
		public DataCategory[] restrictedBuildingCategories;
		
		/// <summary>
		/// Demolishing is allowed by default; ScenarioManager.Validate refuses it when this is
		/// false, except while editing.
		/// </summary>
		public bool demolishing = true;
		public bool bankruptcy = true;
		public bool loans = true;

		[Serializable]
		public struct ObjectiveConstraintPair
		{
			[GameDataObjectProperty(typeof(ScenarioObjective))]
			public ScenarioObjective objective;
			
			[GameDataObjectProperty(typeof(ScenarioConstraint))]
			public ScenarioConstraint constraint;

			public ObjectiveConstraintPair(ScenarioObjective objective, ScenarioConstraint constraint)
			{
				this.objective = objective;
				this.constraint = constraint;
			}
		}
	}

	[Serializable]
	public class ScenarioWorldEvent
	{
		[GameDataObjectProperty(typeof(StaticWorldEventData))]
		public StaticWorldEventData data;

		/// <summary>
		/// May be null; it is passed as is to the event creation parameters.
		/// </summary>
		[CanBeNull]
		public WorldEventEffectBuildSettings[] settings;
	}
}
