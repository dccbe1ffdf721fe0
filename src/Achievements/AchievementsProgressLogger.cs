/*
 * Logs progress for a chosen list of achievements after the world is ready. Each unachieved
 * achievement is tracked through its first stat only, keyed by that stat's id. Its listener is
 * removed the first time a change arrives after the achievement is done.
 */
using System.Collections.Generic;
using BelnoTor;
using UnityEngine;
using UnityEngine.UI;

namespace Achievements
{
  public class AchievementsProgressLogger : MonoBehaviour, IWorldReadyListener
  {
    [Tooltip("Achievements for which every stat change will be logged")]
    public List<Achievement> achievements;

    public void OnWorldBecameReady(bool isLoadedFromSavegame)
    {
      if (!AchievementManager.instance.achievementsEnabled)
      {
        Debug.Log($"Achievements disabled, their progress will not be logged");
        return;
      }

      if (achievements == null) return;

      foreach (var achievement in achievements)
      {
        if (!achievement.achieved)
        {
          // stats is filled by Achievement.Initialize; before that it is empty and this branch
          // reports the no-stat error.
          if (achievement.stats.Count > 0)
          {
            var stat = achievement.stats[0];
            // If two achievements share a first stat id, only the later one is kept here.
            _achievementsByStatIDs[stat.statId] = achievement;
            stat.onStatChanged.AddListener(OnStatChanged);
          }
          else
          {
            Debug.LogError($"Achievement has no stat! {achievement.name}");
          }
        }
      }
    }

    private Dictionary<string, Achievement> _achievementsByStatIDs = new Dictionary<string, Achievement>();

    private void OnStatChanged(string id, float value, StatType type, bool local)
    {
      if (!_achievementsByStatIDs.TryGetValue(id, out var achievement)) return;

      // Unsubscribes lazily on the first change after completion rather than when the achievement
      // is set.
      if (achievement.achieved)
      {
        achievement.stats[0].onStatChanged.RemoveListener(OnStatChanged);
        return;
      }

      var targetValue = achievement.GetAchievementValue(achievement.stats[0]);
      Debug.Log($"Achievement progress: {achievement.name} {value}/{targetValue}");
    }
  }
}
