/*
 * Asset describing one tutorial: its world data, free unlocks, ordered steps, debug start step, AI
 * player count and the stat set when it completes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(fileName = "New Tutorial", menuName = "BelnoTor/Tutorial")]
    public class Tutorial : ScriptableObject
    {
        public string tutorialName;
        public bool techTreeEnabled;
        public WorldData worldData;
        
        [GameDataObjectProperty(typeof(TechTreeUnlock))]
        public List<TechTreeUnlock> freeUnlocks;

        public TutorialStep[] steps;

        public int debugStartFromStep = 0;

        public int aiPlayerCount = 1;

        // We don't care about which player completed this tutorial for now, should be fine as is.
        public Stat _tutorialStat;


        /// <summary>
        /// Writes 1 to the tutorial stat with achievements switched on just for that write, then
        /// switches them off again.
        /// </summary>
        public void Complete()
        {
            AchievementManager.instance.achievementsEnabled = true;
            _tutorialStat.SetValue(1, true);
            AchievementManager.instance.achievementsEnabled = false;
        }
    }
}
