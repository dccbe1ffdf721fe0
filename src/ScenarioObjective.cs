  /*
   * ScenarioObjective holds an untyped data object and default behaviour. ScenarioObjective<T>
   * keeps a typed view of the same reference and routes every untyped call to typed virtuals, so
   * concrete objectives override only the T versions. Whether an objective counts toward winning
   * comes from its data's bool logic type, which reads as Normal when no data is bound.
   */
  using System.Collections.Generic;
 using SVGImporter;
 using UnityEngine;

 namespace BelnoTor
{
	[SavegameGameDataObject(gameDataType = "scenarioObjectives")]
	public abstract class ScenarioObjective : ScenarioElement
	{
		protected IScenarioObjectiveData data;
		
		[System.Serializable]
		[SavegameSpecialSerialized]
		public class EmptyData : IScenarioObjectiveData
		{
			[UnityEngine.SerializeField]
			[SavegameSerialized]
			private ScenarioObjectiveBoolLogicType _boolLogicType;

			public ScenarioObjectiveBoolLogicType boolLogicType
			{
				get => _boolLogicType;
				set => _boolLogicType = value;
			}

			public virtual IScenarioObjectiveData Clone()
			{
				// Shallow copy, so reference fields in derived data would be shared between the
				// copies.
				return (IScenarioObjectiveData)MemberwiseClone();
			}
		}

		/// <summary>
		/// Declared virtual without override, so it hides ScenarioElement.pollingEnabled.
		/// ScenarioManager reads it through ScenarioObjective references and so gets this one.
		/// </summary>
		public virtual bool pollingEnabled => false;

		#region Base Methods
		
		public virtual bool CheckCompleted(object action) => false;
		public virtual float GetProgress() => 0f;
		public virtual bool PollCompletedOnDayEnd(GameDate today) => false;
		
		public virtual void SetData(IScenarioObjectiveData data)
		{
			this.data = data;
		}
		
		public virtual bool Validate(IScenarioObjectiveData data, ScenarioLocalizations localizations, IList<string> messages) => true;

		public virtual IScenarioObjectiveData CreateData()
		{
			return new EmptyData();
		}

		public override string GetDescription()
		{
			return GetDescription(data);
		}
		
		public override SVGAsset GetIcon()
		{
			return GetIcon(data);
		}
		
		public bool IsOptional => GetBoolLogic(data) == ScenarioObjectiveBoolLogicType.Optional;

		public bool IsNormal => GetBoolLogic(data) == ScenarioObjectiveBoolLogicType.Normal;

		/// <summary>
		/// Null data counts as Normal, so an unbound objective is still required for an
		/// all-objectives win.
		/// </summary>
		public ScenarioObjectiveBoolLogicType GetBoolLogic(IScenarioObjectiveData data)
		{
			if (data == null)
			{
				return ScenarioObjectiveBoolLogicType.Normal;
			}
			return data.boolLogicType;
		}
		
		public virtual string GetDescription(IScenarioObjectiveData data)
		{
			return category.uiDescriptionFormat;
		}
		
		public virtual SVGAsset GetIcon(IScenarioObjectiveData data)
		{
			return category?.svgIcon;
		}

		#endregion	
	}
	
	public abstract class ScenarioObjective<T> : ScenarioObjective where T : IScenarioObjectiveData, new()
	{
		private T dataCached;

		
		/// <summary>
		/// Hides the base field; the setter writes both, so the typed and untyped views always
		/// refer to the same object.
		/// </summary>
		public new T data
		{
			get => dataCached;
			set
			{
				dataCached = value;
				base.data = value;
			}
		}

		
		public override void SetData(IScenarioObjectiveData data)
		{
			base.SetData(data);
			// The cast throws if the data is not a T, for example EmptyData bound to an objective
			// that expects its own data type.
			dataCached = (T)data;
		}
		
		#region Base Methods
		
		public override string GetDescription()
		{
			return GetDescription(data);
		}
		
		public sealed override string GetDescription(IScenarioObjectiveData data)
		{
			return GetDescription((T)data);
		}

		public sealed override SVGAsset GetIcon(IScenarioObjectiveData data)
		{
			return GetIcon((T)data);
		}

		public virtual string GetDescription(T data)
		{
			return category.uiDescriptionFormat;
		}
		
		public virtual SVGAsset GetIcon(T data)
		{
			return category?.svgIcon;
		}

		public sealed override bool Validate(IScenarioObjectiveData data, ScenarioLocalizations localizations, IList<string> messages)
		{
			return Validate((T)data, localizations, messages);
		}
		
		public virtual bool Validate(T data, ScenarioLocalizations localizations, IList<string> messages) => true;
		
		public override IScenarioObjectiveData CreateData()
		{
			// Relies on T's parameterless constructor, which the new() constraint guarantees.
			return new T();
		}
		
		#endregion
	}
}
