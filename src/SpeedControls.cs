using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Game speed levels: level -1 pauses, level 0 and up run time at that level's speed. Objects
	/// implementing IGameSpeedOverride may force another level.
	/// </summary>
	public class SpeedControls : ManagerBehaviour<SpeedControls>
	{
		public float[] speeds = new float[]
		{
			1f,
			2f,
			4f
		};

		public int level { get; private set; }

		public bool isPaused
		{
			get
			{
				return this.level < 0;
			}
		}

		public event Action<int> onLevelChangeEvent;

		public void SetLevel(int newLevel)
		{
			newLevel = Mathf.Clamp(newLevel, -1, this.speeds.Length - 1);
			foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			{
				IGameSpeedOverride speedOverride = behaviour as IGameSpeedOverride;
				int overridden;
				if (speedOverride != null && speedOverride.OverrideSpeedLevel(newLevel, out overridden))
				{
					newLevel = overridden;
				}
			}
			if (newLevel == this.level)
			{
				return;
			}
			this.level = newLevel;
			Time.timeScale = (newLevel >= 0) ? this.speeds[newLevel] : 0f;
			Action<int> action = this.onLevelChangeEvent;
			if (action != null)
			{
				action(newLevel);
			}
		}
	}
}
