/*
 * Formats one product's daily production and consumption in the rural and industrial zones of an
 * AI player's region as signed text, with combined totals and a color for each net value. Every
 * getter recomputes from player.zones on each read, so nothing is cached. player, region and
 * product must be set before any getter is read, because they are dereferenced without null
 * checks. While the region's zones are not ready, every figure reads as 0.
 */
using UnityEngine;

namespace BelnoTor
{
	public class AiDebugPanelProductionInfoViewModel
	{
		public AiDebugPanelProductionInfoViewModel(
			Color noProductionColor, Color positiveProductionColor, Color negativeProductionColor
		)
		{
			this.noProductionColor = noProductionColor;
			this.positiveProductionColor = positiveProductionColor;
			this.negativeProductionColor = negativeProductionColor;
		}

		public Color noProductionColor { get; }

		public Color positiveProductionColor { get; }

		public Color negativeProductionColor { get; }

		public AiPlayer player { get; set; }

		public Region region { get; set; }

		public ProductDefinition product { get; set; }

		public string productName => product.productName;

		public SVGImporter.SVGAsset productIcon => product.svgIcon;

		/// <summary>
		/// The format picks a section by sign: 1.5 shows "+1.500", -2 shows "-2.000", and zero
		/// shows "0.000".
		/// </summary>
		public string ruralProduction => $"{GetRuralProduction():+0.000;-0.000;0.000}";

		/// <summary>
		/// Consumption swaps the first two sections, so a positive consumption of 2 shows as
		/// "-2.000", an outflow.
		/// </summary>
		public string ruralConsumption => $"{GetRuralConsumption():-0.000;+0.000;0.000}";

		public string ruralNetProduction => $"{GetRuralNetProduction():+0.000;-0.000;0.000}";

		public Color ruralNetProductionColor => GetProductionTextColor(GetRuralNetProduction());

		public string industrialProduction => $"{GetIndustrialProduction():+0.000;-0.000;0.000}";

		public string industrialConsumption => $"{GetIndustrialConsumption():-0.000;+0.000;0.000}";

		public string industrialNetProduction => $"{GetIndustrialNetProduction():+0.000;-0.000;0.000}";

		public Color industrialNetProductionColor => GetProductionTextColor(GetIndustrialNetProduction());

		/// <summary>
		/// Combined figures add rural and industrial before formatting: rural +1.000 and industrial
		/// -0.250 show "+0.750".
		/// </summary>
		public string combinedProduction => $"{GetRuralProduction() + GetIndustrialProduction():+0.000;-0.000;0.000}";

		public string combinedConsumption => $"{GetRuralConsumption() + GetIndustrialConsumption():-0.000;+0.000;0.000}";

		public string combinedNetProduction =>
			$"{GetRuralNetProduction() + GetIndustrialNetProduction():+0.000;-0.000;0.000}";

		public Color combinedNetProductionColor
			=> GetProductionTextColor(GetRuralNetProduction() + GetIndustrialNetProduction());


		private float GetRuralProduction()
		{
			// Each call queries TryGetZonesIfReady again, so a region whose zones are not ready
			// contributes 0 instead of failing.
			return player.zones.TryGetZonesIfReady(region, out RegionZones zones) ?
				zones.ruralZone.GetDailyProduction(product) :
				0f;
		}

		private float GetRuralConsumption()
		{
			return player.zones.TryGetZonesIfReady(region, out RegionZones zones) ?
				zones.ruralZone.GetDailyConsumption(product) :
				0f;
		}

		private float GetRuralNetProduction()
		{
			// Net is production minus consumption: 3 produced and 1.2 consumed gives 1.8, shown
			// "+1.800".
			return GetRuralProduction() - GetRuralConsumption();
		}

		private float GetIndustrialProduction()
		{
			return player.zones.TryGetZonesIfReady(region, out RegionZones zones) ?
				zones.industrialZone.GetDailyProduction(product) :
				0f;
		}

		private float GetIndustrialConsumption()
		{
			return player.zones.TryGetZonesIfReady(region, out RegionZones zones) ?
				zones.industrialZone.GetDailyConsumption(product) :
				0f;
		}

		private float GetIndustrialNetProduction()
		{
			return GetIndustrialProduction() - GetIndustrialConsumption();
		}

		private Color GetProductionTextColor(float value)
		{
			// Only values Mathf.Approximately treats as equal to 0 get the no-production color;
			// any other value above 0 gets the positive color, and the rest get the negative
			// color.
			return Mathf.Approximately(value, 0f) ?
				noProductionColor :
				value > 0f ?
					positiveProductionColor :
					negativeProductionColor;
		}
	}
}
