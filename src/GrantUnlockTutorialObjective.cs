/*
 * On activation, completes research of the configured unlock in the local player's tech tree;
 * polling then reports completion immediately, since the grant has already happened.
 */
using UnityEngine;

namespace BelnoTor
{
    [TutorialObjectiveName("Grant Unlock")]
    public class GrantUnlockTutorialObjective : TutorialObjective
    {
        [GameDataObjectProperty(typeof(TechTreeUnlock))]
        public TechTreeUnlock unlock;

        public override bool pollingEnabled => true;

        public override void OnActivated()
        {
            base.OnActivated();

            Player.localPlayer.techTree.research.CompleteResearch(unlock);
        }

        public override bool PollObjectiveCompleted()
        {
            return true;
        }
    }
}
