using Automata;
using Automata.BehaviourTrees;
using UnityEngine;

namespace BelnoTor
{
    /// <summary>
    /// Asks only the first AI player to bid, once on activation. With no AI players nothing
    /// happens, and the step still completes on its first poll.
    /// </summary>
    [TutorialObjectiveName("Force AI Bid")]
    public class ForceAiBidTutorialObjective : TutorialObjective
    {
        public bool claimReward = true;

        public override bool pollingEnabled => true;

        public override void OnActivated()
        {
            base.OnActivated();

            if (ManagerBehaviour<AiPlayerManager>.instance.aiPlayers.count == 0)
            {
                return;
            }

            // An AI player without an auctions agent gets no bid, and the step completes
            // regardless.
            IAuctionsAgent auctionAgent = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0].Get<IAuctionsAgent>();

            auctionAgent?.MakeBid();
        }

        public override bool PollObjectiveCompleted()
        {
            // There is an assumption that this is only used when an AI won an auction, so as soon as there is 
            // life in the pipeline, consider this objective completed.
            return true;
        }
    }
}
