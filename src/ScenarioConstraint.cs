using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Constraint base: holds per-run data; subclasses decide failure through actions or day-end
	/// polling.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "scenarioConstraints")]
	public abstract class ScenarioConstraint : ScenarioElement
	{
		protected IScenarioConstraintData data;

		/// <summary>
		/// Default data with nothing in it.
		/// </summary>
		[System.Serializable]
		[SavegameSpecialSerialized]
		public class EmptyData : IScenarioConstraintData
		{
			public virtual IScenarioConstraintData Clone()
			{
				return (IScenarioConstraintData)MemberwiseClone();
			}
		}

		public virtual bool CheckFailed(object action) => false;
		public virtual bool PollFailed() => false;
		public virtual float GetProgress() => 0f;

		public virtual void SetData(IScenarioConstraintData data)
		{
			this.data = data;
		}

		public virtual IScenarioConstraintData CreateData()
		{
			return new EmptyData();
		}

		public override string GetDescription()
		{
			return GetDescription(data);
		}

		public virtual string GetDescription(IScenarioConstraintData data)
		{
			return category.uiDescriptionFormat;
		}
	}
}
