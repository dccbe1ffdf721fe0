using System.Collections.Generic;
using System.Linq;

namespace BelnoTor
{
	/// <summary>
	/// A running event of a StaticWorldEventData at one difficulty, with the scenario's choices for
	/// its effects.
	/// </summary>
	[SavegameSpecialSerialized]
	public class StaticWorldEvent : WorldEventBase
	{
		[SavegameSerialized]
		private int _difficulty;

		private WorldEventEffectBuildSettings[] _settings;

		/// <summary>What each effect acts on, picked as the event starts.</summary>
		private List<object>[] _targets;

		public StaticWorldEventData staticData => (StaticWorldEventData)_data;

		public int difficulty => _difficulty;

		public WorldEventDataDifficulty difficultyData => staticData.GetDifficulty(_difficulty);

		public WorldEventEffectBuildSettings[] settings => _settings;

		public StaticWorldEvent() { }

		public StaticWorldEvent(StaticWorldEventData data, Region region, GameDate startDate, int durationDays, bool permanent, int difficulty, WorldEventEffectBuildSettings[] settings)
			: base(data, region, startDate, durationDays, permanent)
		{
			_difficulty = difficulty;
			_settings = settings;
		}
	
		/// <summary>
		/// Picks what each effect of the difficulty acts on (the scenario's choice, else what its
		/// filter selects, one of them at random when the filter asks for one), then applies the
		/// continuous effects for the actor, and the start effects unless a loaded game resumes it.
		/// </summary>
		public void Begin(IActor actor, bool resumed = false)
		{
			List<WorldEventEffectData> effects = difficultyData.effects;
			var cache = new WorldEventFilterCache();
			cache.Initialize(new[] { staticData }, new DynamicWorldEventData[0], _difficulty);
			_targets = new List<object>[effects.Count];
			for (int i = 0; i < effects.Count; i++)
			{
				WorldEventEffectBuildSettings chosen = _settings != null && i < _settings.Length ? _settings[i] : null;
				WorldEventEffectFilterWithAmount filter = FilterOf(effects[i]);
				List<object> targets = chosen != null ? Chosen(effects[i].type, chosen) : filter != null ? cache[filter] : new List<object>();
				if (chosen == null && filter != null && filter.amount == WorldEventEffectFilterAmount.OneRandomElement && targets.Count > 0)
				{
					targets = new List<object> { targets[UnityEngine.Random.Range(0, targets.Count)] };
				}
				_targets[i] = targets;
				Apply(actor, i, WorldEventEffectApplyOption.Continuous, 1f);
				if (!resumed)
				{
					Apply(actor, i, WorldEventEffectApplyOption.OnStart, 1f);
				}
			}
		}

		/// <summary>Takes the continuous effects back and applies the end effects.</summary>
		public void End(IActor actor)
		{
			for (int i = 0; _targets != null && i < _targets.Length; i++)
			{
				Apply(actor, i, WorldEventEffectApplyOption.Continuous, -1f);
				Apply(actor, i, WorldEventEffectApplyOption.OnEnd, 1f);
			}
		}

		private static WorldEventEffectFilterWithAmount FilterOf(WorldEventEffectData effect)
		{
			if (WorldEventFilterCache.NeedsProducts(effect.type))
			{
				return effect.productFilter;
			}
			if (WorldEventFilterCache.NeedsBuildings(effect.type))
			{
				return effect.buildingFilter;
			}
			return WorldEventFilterCache.NeedsRecipes(effect.type) ? effect.recipeFilter : null;
		}

		private static List<object> Chosen(WorldEventEffectType type, WorldEventEffectBuildSettings chosen)
		{
			IEnumerable<object> targets = WorldEventFilterCache.NeedsProducts(type) ? chosen.products : WorldEventFilterCache.NeedsBuildings(type) ? chosen.buildings : (IEnumerable<object>)chosen.recipes;
			return targets?.ToList() ?? new List<object>();
		}

		/// <summary>
		/// Adds the effect's modifier (a percentage, times the sign) to the actor's modifiers of its
		/// targets, or pays its money amount from the state (a negative amount goes to the state).
		/// </summary>
		private void Apply(IActor actor, int index, WorldEventEffectApplyOption when, float sign)
		{
			WorldEventEffectData effect = difficultyData.effects[index];
			if (effect.whenToApply != when)
			{
				return;
			}
			float value = effect.modifier * 0.01f * sign;
			// A region effect counts in the event's region only (everywhere when the event has none).
			Region where = effect.whereFilter == WorldEventEffectWhereFilter.Region ? region : null;
			switch (effect.type)
			{
				case WorldEventEffectType.ProductPrice:
					_targets[index].ForEach(p => actor.modifiers.AddProductPriceModifier(value, (ProductDefinition)p, where));
					break;
				case WorldEventEffectType.ProductDemand:
					_targets[index].ForEach(p => actor.modifiers.AddProductDemandModifier(value, (ProductDefinition)p, where));
					break;
				case WorldEventEffectType.BuildingCost:
					_targets[index].ForEach(b => actor.modifiers.AddBuildingCostModifier(value, (Building)b, where));
					break;
				case WorldEventEffectType.BuildingEfficiency:
					_targets[index].ForEach(b => actor.modifiers.AddBuildingEfficiencyModifier(value, (Building)b, where));
					break;
				case WorldEventEffectType.RecipeDuration:
					_targets[index].ForEach(r => actor.modifiers.AddRecipeDurationModifier(value, (Recipe)r, where));
					break;
				case WorldEventEffectType.NetworkCost:
					actor.modifiers.AddNetworkCostModifier(value, ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(effect.networkFilter.network));
					break;
				case WorldEventEffectType.Money when sign > 0f:
					MoneyManager money = ManagerBehaviour<MoneyManager>.instance;
					MoneyBillCategory category = ManagerBehaviour<WorldEventManager>.instance.moneyBillCategory;
					if (effect.moneyAmount >= 0)
					{
						money.EasyMoneySend(State.instance.money, actor.money, effect.moneyAmount, category);
					}
					else
					{
						money.EasyMoneySend(actor.money, State.instance.money, -effect.moneyAmount, category);
					}
					break;
			}
		}
	}
}
