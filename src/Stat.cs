using System;
using UnityEngine;
using UnityEngine.Events;

namespace BelnoTor
{
	/// <summary>
	/// A tracked player statistic that achievements and end conditions watch.
	/// </summary>
	[CreateAssetMenu(menuName = "Achievements/Stat")]
	public class Stat : ScriptableObject
	{
		/// <summary>
		/// Stat id, new value, stat type and whether the change is local.
		/// </summary>
		[Serializable]
		public class OnStatChangedEvent : UnityEvent<string, float, StatType, bool> {}

		public string statId;

		public StatType type;

		public OnStatChangedEvent onStatChanged = new OnStatChangedEvent();

		public float value { get; private set; }

		public void SetValue(float value, bool notify = false, bool local = false)
		{
			this.value = value;
			if (notify)
			{
				onStatChanged.Invoke(statId, value, type, local);
			}
		}
	}
}
