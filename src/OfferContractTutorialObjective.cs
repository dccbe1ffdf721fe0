using System.Linq;

namespace BelnoTor
{
    /// <summary>
    /// Makes the named settlement offer a new contract for the product, then completes on the first
    /// poll.
    /// </summary>
    [TutorialObjectiveName("Offer Contract")]
    public class OfferContractTutorialObjective : TutorialObjective
    {
        public string settlementName;
        
        [GameDataObjectProperty(typeof(ProductDefinition))]
        public ProductDefinition product;

        public override bool pollingEnabled => true;

        public override void OnActivated()
        {
            base.OnActivated();

            // Throws if no settlement matches the name.
            SettlementBase settlement =
                ManagerBehaviour<SettlementManager>.instance.settlements.First((x) => x.settlementName == settlementName);
            settlement.contracts.OfferNewContract(product);
        }

        public override bool PollObjectiveCompleted()
        {
            // There is an assumption that this is only used when a product was bought, so as soon as there is life in the pipeline, consider this objective completed.
            return true;
        }
    }
}
