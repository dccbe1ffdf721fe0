/*
 * Defines a fixed world event with a type, a list of opposite events, a flag for running several
 * at once, and separate effects and durations for easy, normal and hard. Difficulty is looked up
 * by index 0 to 2. A context menu entry triggers the event on the local player while the game
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {

[CreateAssetMenu(fileName = "New World Event", menuName = "BelnoTor/World Event"), SavegameGameDataObject(gameDataType="worldEvents")]
public class StaticWorldEventData : WorldEventDataBase {
	public WorldEventType type = WorldEventType.Neutral;
	public List<StaticWorldEventData> opposite;
	public bool allowMultiple;

	[Header("DIFFICULTY")]
	public WorldEventDataDifficulty easy;
	public WorldEventDataDifficulty normal;
	public WorldEventDataDifficulty hard;

	#region Debug

	/// <summary>
	/// Validation for the Trigger menu item, enabling it only in play mode.
	/// </summary>
	[ContextMenu("Trigger", true)]
	private bool ValidateTrigger() {
		return Application.isPlaying;
	}

	[ContextMenu("Trigger")]
	private void Trigger() {
		ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(this, Player.localPlayer.worldEvents);
	}

#endregion

	/// <summary>
	/// Yields in the same order as GetDifficulty's indexes 0, 1 and 2.
	/// </summary>
	public IEnumerable<WorldEventDataDifficulty> GetDifficulties() {
		yield return easy;
		yield return normal;
		yield return hard;
	}

	/// <summary>
	/// 0, 1 and 2 map to easy, normal and hard; any other value throws ArgumentOutOfRangeException.
	/// </summary>
	public WorldEventDataDifficulty GetDifficulty(int difficulty) {
		switch (difficulty) {
			case 0:
				return easy;
			case 1:
				return normal;
			case 2:
				return hard;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
}

}
