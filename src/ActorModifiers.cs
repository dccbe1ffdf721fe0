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
		private readonly Dictionary<object, float> _productPrice = new Dictionary<object, float>();
		private readonly Dictionary<object, float> _buildingCost = new Dictionary<object, float>();
		private readonly Dictionary<object, float> _buildingEfficiency = new Dictionary<object, float>();
		private readonly Dictionary<object, float> _productDemand = new Dictionary<object, float>();
		private readonly Dictionary<object, float> _recipeDuration = new Dictionary<object, float>();
		private readonly Dictionary<Region, float> _terraformingCost = new Dictionary<Region, float>();
		private readonly Dictionary<SettlementBase, float> _loanPayment = new Dictionary<SettlementBase, float>();
		private readonly Dictionary<string, float> _networkCost = new Dictionary<string, float>();
		private float _wormholeCost;

		/// <summary>
		/// A modifier given a region counts only where the getter is asked for that region.
		/// </summary>
		public void AddProductPriceModifier(float value, ProductDefinition product, Region region = null)
		{
			Add(_productPrice, Key(product, region), value);
		}

		public void AddBuildingCostModifier(float value, Building prefab, Region region = null)
		{
			Add(_buildingCost, Key(prefab, region), value);
		}

		public void AddBuildingEfficiencyModifier(float value, Building prefab, Region region = null)
		{
			Add(_buildingEfficiency, Key(prefab, region), value);
		}

		public void AddProductDemandModifier(float value, ProductDefinition product, Region region = null)
		{
			Add(_productDemand, Key(product, region), value);
		}

		public void AddRecipeDurationModifier(float value, Recipe recipe, Region region = null)
		{
			Add(_recipeDuration, Key(recipe, region), value);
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
			return Get(_productPrice, product, region);
		}

		public float GetProductDemandModifier(ProductDefinition product, Region region)
		{
			return Get(_productDemand, product, region);
		}

		public float GetRecipeDurationModifier(Recipe recipe, Region region)
		{
			return Get(_recipeDuration, recipe, region);
		}

		/// <summary>
		/// The building's cost multiplier, looked up by its prefab.
		/// </summary>
		public float GetBuildingCostModifier(Building building, Region region)
		{
			return Get(_buildingCost, building.prefab ? building.prefab : building, region);
		}

		/// <summary>
		/// The building's efficiency multiplier, looked up by its prefab.
		/// </summary>
		public float GetBuildingEfficiencyModifier(Building building, Region region)
		{
			return Get(_buildingEfficiency, building.prefab ? building.prefab : building, region);
		}

		public float GetTerraformingCostModifier(Region region)
		{
			return 1f + (region ? _terraformingCost.GetSafe(region, 0f) : 0f);
		}

		public float GetLoanPaymentModifier(SettlementBase lender)
		{
			return 1f + _loanPayment.GetSafe(lender, 0f);
		}

		private static object Key(object target, Region region)
		{
			return region ? new KeyValuePair<object, Region>(target, region) : target;
		}

		/// <summary>1, plus the modifiers everywhere, plus those of the region.</summary>
		private static float Get(Dictionary<object, float> modifiers, object target, Region region)
		{
			return 1f + modifiers.GetSafe(target, 0f) + (region ? modifiers.GetSafe(Key(target, region), 0f) : 0f);
		}

		private static void Add<TKey>(Dictionary<TKey, float> modifiers, TKey key, float value)
		{
			modifiers[key] = modifiers.GetSafe(key, 0f) + value;
		}
	}
}
