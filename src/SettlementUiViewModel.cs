/*
 * Supplies a settlement panel with population, shops, a prosperity label, whether a region permit
 * is needed, PR and marketing event state, and the products the settlement seeks. Most values are
 * recomputed from the settlement on each read. seekedProduct is instead kept current by an
 * advancement event subscribed in OnEnable, with one immediate call so it is filled straight away.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[LocalizedType]
	public class SettlementUiViewModel : BuildingPanelModuleViewModel
	{
		public int plannedProductionMaxItems = 6;

		[GameDataObjectProperty(typeof(PermitType))]
		public PermitType requiredPermit;

		[GameDataObjectProperty(typeof(BuildingTag))]
		public BuildingTag shopTag;

		private LazyComponentRef<PrAndMarketingEventSource> _prAndMarketingEventSource;

		[Header("Localized Text")]
		[TextArea]
		public string stagnatingText = "Stagnating";

		[TextArea]
		public string growingText = "Growing";

		[TextArea]
		public string prosperingText = "Prospering";

		[TextArea]
		public string bloatedText = "Bloated";

		[TextArea]
		public string waitingText = "Waiting For Sponsor";

		public SettlementBase settlement => building?.settlement;

		public string settlementType => settlement?.type.settlementTypeName;

		public int population => settlement?.population ?? 0;

		/// <summary>
		/// "N0" adds group separators with no decimals; for example, 12345 gives "12,345" in an
		/// English culture.
		/// </summary>
		public string populationFormatted => population.ToString("N0");

		public List<Building> shops => settlement?.buildings.Filter(shopTag);

		public List<ProductDefinition> seekedProduct = new List<ProductDefinition>();

		public bool needsProduct => settlement?.advancement.contracts.Count > 0;

		public List<ProductDefinition> plannedProduction { get; } = new List<ProductDefinition>();

		public string prosperity
		{
			get
			{
				ISettlementGrowth settlementGrowth = settlement?.growth;
				if (settlementGrowth == null)
				{
					return string.Empty;
				}
				// The order decides the label: waiting for a sponsor beats bloated, then
				// prospering, then growing, and stagnating is the fallback.
				if (settlementGrowth.IsWaitingForSponsor())
				{
					return waitingText;
				}
				if (settlementGrowth.populationLimitReached)
				{
					return bloatedText;
				}
				if (settlementGrowth.IsProspering())
				{
					return prosperingText;
				}
				if (settlementGrowth.IsGrowing())
				{
					return growingText;
				}
				return stagnatingText;
			}
		}

		public bool playerNeedsRegionPermit
		{
			get
			{
				// With no settlement this is false, so no permit prompt is shown.
				if (settlement)
				{
					return !ManagerBehaviour<PermitManager>.instance.OwnsPermitForRegion(Player.localPlayer, settlement.region, requiredPermit);
				}
				return false;
			}
		}

		public bool isPrAndMarketingEventActive => prAndMarketingEventSource?.activeEvent != null;

		public bool isPrAndMarketingEventForPlayer => prAndMarketingEventSource?.targetedActor == Player.localPlayer;

		public string prAndMarketingEventDescription => prAndMarketingEventSource?.activeEvent?.GetFormattedDescription(settlement);

		public int prAndMarketingEventDuration => prAndMarketingEventSource?.daysToEventConclusion ?? 0;

		/// <summary>
		/// The event source is fetched lazily from the settlement; without a settlement it is null
		/// and the event properties fall back.
		/// </summary>
		private PrAndMarketingEventSource prAndMarketingEventSource
		{
			get
			{
				if (!(settlement == null))
				{
					return _prAndMarketingEventSource.Get(settlement);
				}
				return null;
			}
		}

		public void CameraLookAt(Building building)
		{
			ManagerBehaviour<CameraManager>.instance.LookAt(building, LookAtMovementType.ANIMATED);
		}

		private void OnEnable()
		{
			if (settlement && settlement.advancement)
			{
				// After subscribing, the handler runs once so seekedProduct is filled before the
				// next advancement update.
				settlement.advancement.onAdvancementUpdated += AdvancementUpdated;
				AdvancementUpdated(settlement.advancement);
			}
		}

		/// <summary>
		/// Rebuilds the list from scratch with one entry per contract, so two contracts for the
		/// same product give two entries.
		/// </summary>
		private void AdvancementUpdated(SettlementAdvancement advancement)
		{
			seekedProduct.Clear();
			foreach (AdvancementContract contract in advancement.contracts)
			{
				seekedProduct.Add(contract.product);
			}
		}
	}
}
