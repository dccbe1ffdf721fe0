using Automata;
using UnityEngine;

namespace BelnoTor
{
    /// <summary>
    /// Completes once more than waitTime seconds of real time have passed. A waitTime of 0 or less
    /// completes on the first poll after activation.
    /// </summary>
    [TutorialObjectiveName("Wait")]
    public class WaitTutorialObjective : TutorialObjective
    {
        public float waitTime = 1;

        public override bool pollingEnabled => true;

        private float _time;

        public override void OnActivated()
        {
            base.OnActivated();

            // Note: we are using unscaled time since the game might be locked during this tutorial step!
            _time = Time.unscaledTime;
        }

        public override bool PollObjectiveCompleted()
        {
            return Time.unscaledTime - _time > waitTime;
        }
    }
}
