using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Multipliers for an actor's prices and costs. Each starts at 1 and added modifiers add to
	/// it (0.1 is +10%, a negative value takes it back). Not saved: whoever adds modifiers adds
	/// them again after a load.
	/// </summary>
	public class ActorModifiers
	{
		private readonly Dictionary<ProductDefinition, float> _productPrice = new Dictionary<ProductDefinition, float>();
		private readonly Dictionary<Building, float> _buildingCost = new Dictionary<Building, float>();
		private readonly Dictionary<Region, float> _terraformingCost = new Dictionary<Region, float>();
		private readonly Dictionary<SettlementBase, float> _loanPayment = new Dictionary<SettlementBase, float>();
		private readonly Dictionary<string, float> _networkCost = new Dictionary<string, float>();
		private float _wormholeCost;

		public void AddProductPriceModifier(float value, ProductDefinition product)
		{
			Add(_productPrice, product, value);
		}

		public void AddBuildingCostModifier(float value, Building prefab)
		{
			Add(_buildingCost, prefab, value);
		}

		public void AddTerraformingCostModifier(float value, Region region)
		{
			Add(_terraformingCost, region, value);
		}

		public void AddLoanPaymentModifier(float value, SettlementBase lender)
		{
			Add(_loanPayment, lender, value);
		}

		/// <summary>
		/// Network cost modifiers are kept by network name, so prefab and instance share them.
		/// </summary>
		public void AddNetworkCostModifier(float value, ConnectivityNetwork network)
		{
			Add(_networkCost, network.networkName, value);
		}

		public void AddWormholeCostModifier(float value)
		{
			_wormholeCost += value;
		}

		public float GetNetworkCostModifier(ConnectivityNetwork network)
		{
			return 1f + _networkCost.GetSafe(network.networkName, 0f);
		}

		public float GetWormholeCostModifier()
		{
			return 1f + _wormholeCost;
		}

		public float GetProductPriceModifier(ProductDefinition product, Region region)
		{
			return 1f + _productPrice.GetSafe(product, 0f);
		}

		/// <summary>
		/// The building's cost multiplier, looked up by its prefab.
		/// </summary>
		public float GetBuildingCostModifier(Building building, Region region)
		{
			Building prefab = building.prefab ? building.prefab : building;
			return 1f + _buildingCost.GetSafe(prefab, 0f);
		}

		public float GetTerraformingCostModifier(Region region)
		{
			return 1f + (region ? _terraformingCost.GetSafe(region, 0f) : 0f);
		}

		public float GetLoanPaymentModifier(SettlementBase lender)
		{
			return 1f + _loanPayment.GetSafe(lender, 0f);
		}

		private static void Add<TKey>(Dictionary<TKey, float> modifiers, TKey key, float value)
		{
			modifiers[key] = modifiers.GetSafe(key, 0f) + value;
		}
	}
}
