/*
 * Wraps a company's share bundles for display. CompanySharesViewModel makes one
 * SharesBundleViewModel per bundle when it is built, and each of those reads names, colour, prices
 * and permissions live from the bundle and its company's agent. Purchase and Sell forward the
 * local player's actions to the agents.
 */
using System.Linq;

namespace BelnoTor
{
    public class CompanySharesViewModel
    {
        private CompanySharesAgent _companySharesAgent;
        public Boo.Lang.List<SharesBundleViewModel> bundles { get; }

        public string companyValueCurrencyString => Currency.ToString(_companySharesAgent.GetCompanyValue());

        /// <summary>
        /// The list of bundle view models is fixed at construction, but holder changes still show
        /// because each property reads the bundle again.
        /// </summary>
        public CompanySharesViewModel(IActor actor)
        {
            _companySharesAgent = actor.Get<CompanySharesAgent>();
            ReadOnlyList<CompanyShareBundle> companyBundles = _companySharesAgent.bundles;

            bundles = new Boo.Lang.List<SharesBundleViewModel>();
            foreach (CompanyShareBundle bundle in companyBundles)
            {
                bundles.Add(new SharesBundleViewModel(bundle));
            }
        }
    }

    public class SharesBundleViewModel
    {
        private CompanySharesAgent _companySharesAgent;
        public CompanyShareBundle bundle { get; }
        public string company => bundle.company.actorName;
        public string owner => bundle.owner.actorName;
        public UnityEngine.Color ownerColor => bundle.owner.color;
        public string priceCurrencyString => Currency.ToString(_companySharesAgent.GetBundlePurchasePrice(bundle));
        public string sellPriceCurrencyString => Currency.ToString(_companySharesAgent.GetBundleSellPrice(bundle));
        public bool owns => bundle.owner == Player.localPlayer;
        public bool canPurchase => bundle.owner != Player.localPlayer;
        /// <summary>
        /// Selling needs a bundle from another company held by the local player, enough of the
        /// local player's own bundles kept, and at least one AI player to act as the buyer.
        /// </summary>
        public bool canSell => bundle.owner == Player.localPlayer && bundle.company != Player.localPlayer && Player.localPlayer.Get<CompanySharesAgent>().canSellBundles && ManagerBehaviour<ActorManager>.instance.actors.OfType<AiPlayer>().Any();

        public SharesBundleViewModel(CompanyShareBundle bundle)
        {
            this.bundle = bundle;
            _companySharesAgent = this.bundle.company.Get<CompanySharesAgent>();
        }

        public void Purchase()
        {
            if (bundle.owner == Player.localPlayer) return;

            _companySharesAgent.PurchaseBundle(Player.localPlayer, bundle);
        }

        public void Sell()
        {
            if (bundle.owner != Player.localPlayer) return;
            if (bundle.company == Player.localPlayer) return;
            
            // The buyer is a random AI player among the actors; the price and remaining checks are
            // left to SellBundle.
            Player.localPlayer.Get<CompanySharesAgent>().SellBundle(bundle, ManagerBehaviour<ActorManager>.instance.actors.OfType<AiPlayer>().RandomElement());
        }
    }
}
