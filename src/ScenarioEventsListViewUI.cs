/*
 * Builds the scenario setup list of world events and lets the player choose, per difficulty and
 * per effect, which buildings, products or recipes an event may target. Initialize wraps each
 * event asset in an entry and flags whether any difficulty has an effect that needs such a choice.
 * OpenProductSelection opens the selection tooltip with one tab per effect of the current
 * difficulty. The tooltip then calls back into GetCategories, GetObjects, GetObjName, GetIcon and
 * GetObjEnabled to fill that tab. The category and object helpers share filterCache, which each
 * call rebuilds for just the one event at the chosen difficulty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	public class ScenarioEventsListViewUI : NewGameOptionExpandableViewModel<ScenarioOptionEventData>
	{
		/// <summary>
		/// Maps a world event effect type to the data category shown as that effect's tab in the
		/// selection tooltip.
		/// </summary>
		[Serializable]
		public struct WorldEventEffectCat
		{
			public WorldEventEffectType type;

			[GameDataObjectProperty(typeof(DataCategory), "worldEventEffectCategory")]
			public DataCategory category;
		}


		public class ScenarioEventEntry
		{
			/// <summary>
			/// The outer index is the difficulty value read from eventDifficultyOption, with three
			/// slots, so 0 to 2. The inner index is the effect tab. Inner arrays stay null until
			/// the first pick at that difficulty.
			/// </summary>
			public WorldEventEffectBuildSettings[][] settings;

			public UIContent content { get; set; }

			public bool selected { get; set; }

			public bool hasSettings { get; set; }

			public StaticWorldEventData worldEventData { get; set; }

			public string name => content.text;

			public SVGImporter.SVGAsset icon => content.icon;

			public string tooltip => content.tooltip;

			public void ToggleSelected()
			{
				selected = !selected;
			}
		}

		/// <summary>
		/// Shared scratch cache, cleared and refilled on every GetCategories and GetObjects call,
		/// so its contents reflect only the last event and difficulty asked for.
		/// </summary>
		WorldEventFilterCache filterCache = new WorldEventFilterCache();

		public List<WorldEventEffectCat> effectTypeCategories;

		[GameDataObjectProperty(typeof(DataCategory), null)]
		public DataCategory recipeCategory;

		public GenericSelectionTooltip selectionTooltip;

		public ScenarioEventEntry activeEntry;

		public NewGameOption eventDifficultyOption;

		public List<ScenarioEventEntry> events
		{
			get
			{
				return optionValue.events;
			}
			set
			{
				optionValue.events = value;
			}
		}

		public bool hasActiveEntry => activeEntry != null;

		public bool hasAdditionalSelections { get; set; }

		protected override void Initialize()
		{
			List<ScenarioEventEntry> events =GameData.instance.GetAssets<StaticWorldEventData>().Select(delegate(StaticWorldEventData e)
			{
				return new ScenarioEventEntry
				{
					content = new UIContent(e.eventName, e.icon, e.description),
					worldEventData = e,
					settings = new WorldEventEffectBuildSettings[3][],
					hasSettings = (EventNeedBuildingSelection(e) || EventNeedProductSelection(e) || EventNeedRecipeSelection(e))
				};
			}).ToList();

			// Replaces whatever list optionValue held, so earlier picks are dropped whenever
			// Initialize runs.
			this.events = events;
		}

		/// <summary>
		/// True when some difficulty has an effect whose type needs products and an effect whose
		/// product filter picks one random element. The two Any checks run independently, so they
		/// may match different effects of that difficulty. The building and recipe variants below
		/// follow the same shape.
		/// </summary>
		public static bool EventNeedProductSelection(StaticWorldEventData worldEvent)
		{
			return worldEvent.GetDifficulties().Any((WorldEventDataDifficulty d) => d.effects.Any((WorldEventEffectData e) => WorldEventFilterCache.NeedsProducts(e.type)) && d.effects.Any((WorldEventEffectData e) => e.productFilter.amount == WorldEventEffectFilterAmount.OneRandomElement));
		}

		public static bool EventNeedBuildingSelection(StaticWorldEventData worldEvent)
		{
			return worldEvent.GetDifficulties().Any((WorldEventDataDifficulty d) => d.effects.Any((WorldEventEffectData e) => WorldEventFilterCache.NeedsBuildings(e.type)) && d.effects.Any((WorldEventEffectData e) => e.buildingFilter.amount == WorldEventEffectFilterAmount.OneRandomElement));
		}

		public static bool EventNeedRecipeSelection(StaticWorldEventData worldEvent)
		{
			return worldEvent.GetDifficulties().Any((WorldEventDataDifficulty d) => d.effects.Any((WorldEventEffectData e) => WorldEventFilterCache.NeedsRecipes(e.type)) && d.effects.Any((WorldEventEffectData e) => e.recipeFilter.amount == WorldEventEffectFilterAmount.OneRandomElement));
		}

		private System.Collections.Generic.List<DataCategory> GetCategories(StaticWorldEventData e, int tab)
		{
			// Tabs past the event's easy effect count yield no categories.
			if(tab >= e.easy.effects.Count)
				return new System.Collections.Generic.List<DataCategory>();

			// The difficulty value from the option, also passed to the cache and used to pick this
			// difficulty's effects.
			int d = valueRepository.GetOptionValue<WorldEventDifficultyValue>(eventDifficultyOption.id).effect;
			filterCache.Clear();
			filterCache.Initialize(new StaticWorldEventData[] { e }, new DynamicWorldEventData[0], d);

			WorldEventDataDifficulty de = e.GetDifficulty(d);
			// Branches are tried in order: building, then product, then recipe. Only an effect
			// whose filter picks one random element gets a choice list.
			if(WorldEventFilterCache.NeedsBuildings(de.effects[tab].type) && de.effects[tab].buildingFilter.amount == WorldEventEffectFilterAmount.OneRandomElement)
			{
				// Offers each distinct top-level category among the matching buildings, e.g. five
				// buildings spread over two top-level categories give a list of two.
				return filterCache[de.effects[tab].buildingFilter].Cast<Building>().Select(b => b.category.TopLevelCategory()).Distinct().ToList();
			}
			else if(WorldEventFilterCache.NeedsProducts(de.effects[tab].type) && de.effects[tab].productFilter.amount == WorldEventEffectFilterAmount.OneRandomElement)
			{
				return filterCache[de.effects[tab].productFilter].Cast<ProductDefinition>().Select(b => b.category.TopLevelCategory()).Distinct().ToList();
			}
			else if(WorldEventFilterCache.NeedsRecipes(de.effects[tab].type) && de.effects[tab].recipeFilter.amount == WorldEventEffectFilterAmount.OneRandomElement)
			{
				// Recipes are not split by category. The single recipeCategory stands for all of
				// them, and GetObjects ignores the category for recipes.
				return new System.Collections.Generic.List<DataCategory> { recipeCategory };
			}
			return new System.Collections.Generic.List<DataCategory>();
		}

		private System.Collections.Generic.List<object> GetObjects(StaticWorldEventData e , int tab, DataCategory dataCategory)
		{
			int d = valueRepository.GetOptionValue<WorldEventDifficultyValue>(eventDifficultyOption.id).effect;
			filterCache.Clear();
			filterCache.Initialize(new StaticWorldEventData[] { e }, new DynamicWorldEventData[0], d);

			WorldEventDataDifficulty de = e.GetDifficulty(d);
			if (WorldEventFilterCache.NeedsBuildings(de.effects[tab].type) && de.effects[tab].buildingFilter.amount == WorldEventEffectFilterAmount.OneRandomElement)
			{
				// Keeps only buildings inside the requested category, which may be a top-level one
				// returned by GetCategories.
				return filterCache[de.effects[tab].buildingFilter].Where(b => ((Building)b).category.IsInCategory(dataCategory)).ToList();
			}
			else if (WorldEventFilterCache.NeedsProducts(de.effects[tab].type) && de.effects[tab].productFilter.amount == WorldEventEffectFilterAmount.OneRandomElement)
			{
				return filterCache[de.effects[tab].productFilter].Where(p => ((ProductDefinition)p).category.IsInCategory(dataCategory)).ToList();
			}
			else if (WorldEventFilterCache.NeedsRecipes(de.effects[tab].type) && de.effects[tab].recipeFilter.amount == WorldEventEffectFilterAmount.OneRandomElement)
			{
				// The recipe list is returned as the cache holds it, without filtering by
				// dataCategory.
				return filterCache[de.effects[tab].recipeFilter];
			}
			return new System.Collections.Generic.List<object>();
		}

		private string GetObjName(object obj)
		{
			if (obj is ProductDefinition)
			{
				return ((ProductDefinition)obj).productName;
			}
			if (obj is Building)
			{
				return ((Building)obj).buildingName;
			}
			if (obj is Recipe)
			{
				Recipe r = (Recipe)obj;
				// A recipe titled "Bread" that needs modules "Oven" and "Mill" is shown as "Bread
				// (Oven,Mill)".
				if(r.requiredModules.Length > 0)
				{
					return ((Recipe)obj).Title + " (" + String.Join("," , r.requiredModules.Select(m=>m.buildingName)) + ")";
				}
				return ((Recipe)obj).Title;
			}
			// Fallback for any object that is not a product, building or recipe.
			return obj.ToString();
		}

		private SVGImporter.SVGAsset GetIcon(object obj)
		{
			if (obj is ProductDefinition)
			{
				return ((ProductDefinition)obj).svgIcon;
			}
			if (obj is Building)
			{
				return ((Building)obj).svgIcon;
			}
			if (obj is Recipe)
			{
				return ((Recipe)obj).SvgIcon;
			}
			return null;
		}

		private bool GetObjEnabled(ScenarioEventEntry entry, int tab, object obj)
		{
			int d = valueRepository.GetOptionValue<WorldEventDifficultyValue>(eventDifficultyOption.id).effect;
			// Settings are already allocated for this difficulty but are shorter than the tab, so
			// nothing has been chosen there yet.
			if (entry.settings[d] != null && tab >= entry.settings[d].Length)
				return false;
			if (obj is ProductDefinition)
			{
				// Null-conditionals cover a difficulty or product list never touched yet; both
				// read as not selected. A tab beyond the allocated array also reads as not
				// selected.
				return entry.settings[d]?[tab].products?.Contains((ProductDefinition)obj) ?? false;
			}
			if (obj is Building)
			{
				return entry.settings[d]?[tab].buildings?.Contains((Building)obj) ?? false;
			}
			if (obj is Recipe)
			{
				return entry.settings[d]?[tab].recipes?.Contains((Recipe)obj) ?? false;
			}
			return false;
		}

		public void OpenProductSelection(ScenarioEventEntry entry, object anchor)
		{
			var worldEvent = entry.worldEventData;
			// The difficulty is read once when the tooltip opens, so every pick made while it
			// stays open goes to that difficulty's slot.
			int d = valueRepository.GetOptionValue<WorldEventDifficultyValue>(eventDifficultyOption.id).effect;
			// The callback toggles the clicked object in this difficulty's settings for the tab.
			// Tab categories are looked up in effectTypeCategories by effect type, and First
			// throws if an effect type has no mapping.
			selectionTooltip.Open(delegate (object p, int tab)
			{
				// Grows this difficulty's settings array so that index tab exists before it is
				// written.
				Utils.InitializeOrResize(ref entry.settings[d], tab +1, true);

				if(p is ProductDefinition)
				{
					entry.settings[d][tab].products = entry.settings[d][tab].products ?? new System.Collections.Generic.List<ProductDefinition>();
					// Remove returns false when the item is absent, so a click adds an unselected
					// item and removes a selected one.
					if (!entry.settings[d][tab].products.Remove((ProductDefinition)p))
					{
						entry.settings[d][tab].products.Add((ProductDefinition)p);
					}
				}
				else if (p is Building)
				{
					entry.settings[d][tab].buildings = entry.settings[d][tab].buildings ?? new System.Collections.Generic.List<Building>();
					if (!entry.settings[d][tab].buildings.Remove((Building)p))
					{
						entry.settings[d][tab].buildings.Add((Building)p);
					}
				}
				else if (p is Recipe)
				{
					entry.settings[d][tab].recipes = entry.settings[d][tab].recipes ?? new System.Collections.Generic.List<Recipe>();
					if (!entry.settings[d][tab].recipes.Remove((Recipe)p))
					{
						entry.settings[d][tab].recipes.Add((Recipe)p);
					}
				}
			}, (RectTransform)anchor, worldEvent.GetDifficulty(d).effects.Select(e => effectTypeCategories.First(c => c.type == e.type).category).ToList(), (c, tab) => GetObjects(worldEvent, tab, c), (t) => GetCategories(worldEvent, t), GetObjName, (obj, tab) => GetObjEnabled(entry, tab, obj), GetIcon);
		}
	}
}
