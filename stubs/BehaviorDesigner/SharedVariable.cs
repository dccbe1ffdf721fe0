// Stands in for Behavior Designer's SharedVariable: a named value that the tasks of one tree share.
using System;

namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public abstract class SharedVariable
	{
		[UnityEngine.SerializeField]
		private string mName;

		[UnityEngine.SerializeField]
		private bool mIsShared;

		/// <summary>The name the tree knows the value by.</summary>
		public string Name { get { return mName; } set { mName = value; } }

		/// <summary>When set, a task's variable is replaced by the tree's variable of the same name.</summary>
		public bool IsShared { get { return mIsShared; } set { mIsShared = value; } }

		/// <summary>A variable of its own for another tree, with this one's name and value.</summary>
		internal SharedVariable Copy()
		{
			return (SharedVariable)MemberwiseClone();
		}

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
