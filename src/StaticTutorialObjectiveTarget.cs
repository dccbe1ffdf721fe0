using UnityEngine;

namespace BelnoTor
{
    /// <summary>
    /// Ignores the objective guid, so it matches any objective that asks.
    /// </summary>
    public class StaticTutorialObjectiveTarget : TutorialObjectiveTarget
    {
        public override bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            return true; // This Target Fires No Matter What.
        }
    }
}
