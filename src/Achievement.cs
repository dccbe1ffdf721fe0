/*
 * Defines an achievement asset that watches a set of stats and marks itself achieved once every
 * stat reaches its target. Initialize subscribes StatChanged to each stat's change event and
 * caches the stats. Each change re-checks all targets. On success, SetAchieved raises
 * onAchievementSet with the id. OnDisable drops the event's listeners and the cached stat list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace BelnoTor
{
  [CreateAssetMenu(menuName = "Achievements/Achievement")]
  public class Achievement : ScriptableObject
  {
    [SerializeField]
    private string _achievementId;
    public string achievementId => _achievementId;

    [SerializeField]
    private string _name;
    public string name => _name;

    /// <summary>
    /// Pairs one stat with the value it must reach; StatChanged treats a stat as done when its
    /// value is at least this.
    /// </summary>
    [Serializable]
    public class AchievementStat
    {
      public Stat stat;
      public float achievementValue;
    }

    [SerializeField]
    private List<AchievementStat> _achievementStats;

    /// <summary>
    /// Filled only by Initialize, so stats stays empty until Initialize runs.
    /// </summary>
    private List<Stat> _stats = new List<Stat>();
    public System.Collections.ObjectModel.ReadOnlyCollection<Stat> stats => _stats.AsReadOnly();

    [Serializable]
    public class OnAchievementSetEvent : UnityEvent<string> {}

    public OnAchievementSetEvent onAchievementSet;

    private bool _achieved;
    public bool achieved
    {
      get => _achieved;
      // Assigning through the property always notifies, so it is skipped while achievementEnabled
      // is false.
      set => SetAchieved(value, true);
    }

    public bool achievementEnabled { get; set; }

    public void SetAchieved(bool value, bool notify)
    {
      // The enabled check applies only when notifying. SetAchieved(x, false) therefore sets the
      // flag even while achievements are disabled, and never raises the event.
      if (!achievementEnabled & notify)
        return;

      _achieved = value;
      if (_achieved & notify)
        onAchievementSet.Invoke(achievementId);
    }

    public void Initialize()
    {
      foreach (var achievementStat in _achievementStats)
      {
        achievementStat.stat.onStatChanged.AddListener(StatChanged);
        _stats.Add(achievementStat.stat);
      }
    }

    public float GetAchievementValue(Stat stat)
    {
      // Returns the first matching target, or 0 when the stat is not part of this achievement.
      foreach (var achievementStat in _achievementStats)
        if (achievementStat.stat == stat)
          return achievementStat.achievementValue;

      return 0;
    }

    public void SetAllStatValuesToCompleted()
    {
      foreach (var achievementStat in _achievementStats)
      {
        var stat = achievementStat.stat;
        var value = achievementStat.achievementValue;
        stat.SetValue(value, true, true);
      }
    }

    private void StatChanged(string statName, float value, StatType type, bool local)
    {
      // Once achieved, further stat changes cost nothing and cannot re-raise the event.
      if (achieved) return;

      var achievedCheck = true;
      // Example: targets 10 and 5 with values 10 and 4 fail on the second stat; when that stat
      // reaches 5, both pass and the achievement is set.
      foreach (var achievementStat in _achievementStats)
      {
        if (achievementStat.stat.value < achievementStat.achievementValue)
        {
          achievedCheck = false;
          break;
        }
      }

      if (achievedCheck)
        SetAchieved(true, true);
    }

    private void OnDisable()
    {
      onAchievementSet.RemoveAllListeners();
      _stats.Clear();
    }
  }

}
