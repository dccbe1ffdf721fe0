using System.Linq;

namespace BelnoTor
{
    /// <summary>
    /// Starts an advancement for the named settlement on behalf of whoever holds the permit for its
    /// region.
    /// </summary>
    [TutorialObjectiveName("Force Growth Contract")]
    public class ForceGrowthContractTutorialObjective : TutorialObjective
    {
        public string settlementName;

        public override bool pollingEnabled => true;
        public override void OnActivated()
        {
            base.OnActivated();

            // First throws if no settlement has this exact name, so the name must match the
            // settlement data.
            SettlementBase settlement = ManagerBehaviour<SettlementManager>.instance.settlements.First((x) => x.settlementName == settlementName);
            settlement.advancement.StartAdvancement(ManagerBehaviour<PermitManager>.instance.GetPermitOwner(settlement.region));
        }
        
        public override bool PollObjectiveCompleted()
        {
            // There is an assumption that this is only used when a growth contract was enforced, so as soon as there is life in the pipeline, consider this objective completed.
            return true;
        }
    }
}
