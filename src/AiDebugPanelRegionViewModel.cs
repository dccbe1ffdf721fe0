/*
 * Keeps one production row for each product that an AI player's region makes or uses. Update
 * collects every product whose daily production or consumption in the region's zones is not
 * approximately zero and sorts them by name. It then syncs productionInfo to that list through
 * ViewModelUtils, giving each row the panel's three colors and the current player, region and
 * product. player and region must be set before Update runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class AiDebugPanelRegionViewModel
	{
		public AiDebugPanelRegionViewModel(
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

		public List<AiDebugPanelProductionInfoViewModel> productionInfo { get; } =
			new List<AiDebugPanelProductionInfoViewModel>();

		public string regionName => region?.settlement?.settlementName;

		public void Update()
		{
			List<ProductDefinition> availableProducts = ListPool<ProductDefinition>.Get();

			// If the zones are not ready yet, Update returns here and productionInfo keeps the
			// rows from the last call.
			if (!player.zones.TryGetZonesIfReady(region, out RegionZones zones)) return;

			foreach (ProductDefinition product in GameData.instance.GetAssetsRO(typeof(ProductDefinition)))
				if (!Mathf.Approximately(zones.GetDailyProduction(product), 0f) ||
				    !Mathf.Approximately(zones.GetDailyConsumption(product), 0f))
					availableProducts.Add(product);

			// OrdinalIgnoreCase compares character codes after case folding, so the order ignores
			// letter case and does not depend on culture.
			availableProducts.Sort(
				(x, y) => string.Compare(x.productName, y.productName, System.StringComparison.OrdinalIgnoreCase)
			);

			ViewModelUtils.SyncViewModels<ProductDefinition, AiDebugPanelProductionInfoViewModel>(
				availableProducts, productionInfo,
				model => new AiDebugPanelProductionInfoViewModel(
					noProductionColor, positiveProductionColor, negativeProductionColor
				),
				(model, viewModel) =>
				{
					viewModel.player = player;
					viewModel.region = region;
					viewModel.product = model;
				}
			);

			ListPool<ProductDefinition>.Return(availableProducts);
		}
	}
}
