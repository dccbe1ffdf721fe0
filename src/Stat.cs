using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A tracked player statistic that achievements and end conditions watch.
	/// </summary>
	[CreateAssetMenu(menuName = "Achievements/Stat")]
	public class Stat : ScriptableObject
	{
		public string statId;

		public float value { get; private set; }

		public void SetValue(float value, bool notify = false, bool local = false)
		{
			this.value = value;
		}
	}
}
