// Stands in for Behavior Designer's SharedVariable: a named value that the tasks of one tree share.
using System;

namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public abstract class SharedVariable
	{
		/// <summary>The name the tree knows the value by.</summary>
		public string Name { get; set; }

		/// <summary>When set, a task's variable is replaced by the tree's variable of the same name.</summary>
		public bool IsShared { get; set; }

		public abstract object GetValue();

		public abstract void SetValue(object value);
	}

	[Serializable]
	public abstract class SharedVariable<T> : SharedVariable
	{
		protected T mValue;

		public T Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		public override object GetValue()
		{
			return mValue;
		}

		public override void SetValue(object value)
		{
			mValue = value == null ? default(T) : (T)value;
		}

		public override string ToString()
		{
			return mValue == null ? "(null)" : mValue.ToString();
		}
	}
}
