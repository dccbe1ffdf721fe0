// Stands in for the NaughtyAttributes inspector package: ResearchDynamicEventObjective.cs and SettlementDeliveryDynamicEventObjective.cs import this namespace but call nothing of it, so it only has to exist.
namespace NaughtyAttributes
{
	internal static class NamespaceAnchor
	{
	}
}
