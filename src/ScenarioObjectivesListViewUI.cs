/*
 * View model for the scenario objectives option, holding categories of objective entries inside
 * the option value. Initialize rebuilds them: one money category, then one category per top-level
 * product category with an entry per product. All entries get default amounts and years, and the
 * categories are sorted by priority with the first one expanded. Entries clamp and parse their
 * years and amounts, and format the year count with localized words shared through a static field.
 */
using SVGImporter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace BelnoTor
{
	[LocalizedType]
	public class ScenarioObjectivesListViewUI : NewGameOptionExpandableViewModel<ScenarioOptionObjectivesData>
	{
		[FormerlySerializedAs("_localizations")]
		public Localizations localizations;
		private static Localizations staticLocalizations;

		[GameDataObjectProperty(typeof(ScenarioCategory))]
		public ScenarioCategory moneyObjectiveCategory;
		[GameDataObjectProperty(typeof(ScenarioCategory))]
		public ScenarioCategory productCateogry;

		public int defaultMoneyObjectiveAmount = 10000000;
		public int defaultProductAmount = 100;
		public int defaultObjectiveYears = 20;

		[HideInInspector]
		public bool winOneMode
		{
			get { return optionValue.winOneMode; }
			set { optionValue.winOneMode = value; }
		}

		public List<ObjectiveCat> categories
		{
			get { return optionValue?.categories; }
			set { optionValue.categories = value; }
		}

		private void OnEnable()
		{
			// Each instance that becomes enabled replaces the shared localizations that every
			// entry's timeString reads.
			staticLocalizations = localizations;
		}

		public void ToggleWinOneMode()
		{
			winOneMode = !winOneMode;
		}

		protected override void Initialize()
		{
			categories.Clear();
			// Priority -1 puts the money category ahead of product categories whose uiOrder is 0
			// or more.
			var moneyCategory = new ObjectiveCat()
			{
				name = moneyObjectiveCategory.categoryName,
				objectiveEntries = new List<ObjectiveEntry>() {
					new ObjectiveEntry()
					{
						amount = defaultMoneyObjectiveAmount,
						icon = moneyObjectiveCategory.svgIcon,
						name = moneyObjectiveCategory.categoryName,
						time = defaultObjectiveYears,
						measure = moneyObjectiveCategory.objectiveMeasure
					}
				},

				priority = -1
			};
			categories.Add(moneyCategory);
			foreach (ProductDefinition product in GameData.instance.GetAssets<ProductDefinition>())
			{
				if (product.category)
				{
					string catName = product.category.TopLevelCategory().categoryName;
					// Categories are matched by name, so products whose top-level category has the
					// money category's name join that category. A new category takes the uiOrder
					// of the first matching product's own category.
					var category = categories.FirstOrDefault(c => c.name == catName);
					if (category == null)
					{
						category = new ObjectiveCat()
						{
							name = catName,
							objectiveEntries = new List<ObjectiveEntry>(),
							priority = product.category.uiOrder
						};
						categories.Add(category);
					}
					category.objectiveEntries.Add(new ObjectiveEntry()
					{
						userData = product,
						name = product.productName,
						amount = defaultProductAmount,
						time = defaultObjectiveYears,
						icon = product.svgIcon,
						measure = productCateogry.objectiveMeasure
					});
				}
			}

			categories.Sort(delegate (ObjectiveCat x, ObjectiveCat y) {
				return x.priority.CompareTo(y.priority);
			});
			// The money category guarantees at least one element, so First never runs on an empty
			// list. Only the first category starts expanded.
			categories.First().minimized = false;
		}
		[Serializable]
		public class ObjectiveCat
		{
			public List<ObjectiveEntry> objectiveEntries = new List<ObjectiveEntry>();
			public int priority { get; set; }
			public string name { get; set; }

			public void ToggleMinimized()
			{
				minimized = !minimized;
			}

			public bool minimized { get; set; } = true;
		}

		[Serializable]
		public class ObjectiveEntry
		{
			public const int MAX_YEARS = 120;

			public object userData;
			public string name { get; set; }
			public bool selected { get; set; }
			public int amount { get; set; }
			public string measure { get; set; }
			public int time { get; set; }
			public bool optional { get; set; }
			public SVGAsset icon { get; set; }
			public string timeString
			{
				get
				{
					// A count of one gives '1 Year' and any other count gives the plural, e.g. '20
					// Years'. With no localizations set, the word formats as empty.
					return time == 1 ? string.Format("{0} {1}", time, staticLocalizations?.year) : string.Format("{0} {1}", time, staticLocalizations?.years);
				}
			}

			public void IncreaseTime(int amount)
			{
				// Capped at MAX_YEARS, while DecreaseTime below keeps the result at 1 or more.
				time = Mathf.Min(MAX_YEARS, time + amount);
			}

			public void DecreaseTime(int amount)
			{
				time = Mathf.Max(1, time - amount);
			}

			public void SetAmountParsed(string amountStr)
			{
				// Non-digits are stripped first, so '1,000,000 $' gives 1000000. A string with no
				// digits, or one beyond int range, makes int.Parse throw.
				amount = int.Parse(Regex.Replace(amountStr, @"[^\d]", ""));
			}

			public void SetTimeParsed(string timeStr)
			{
				time = Mathf.Abs(int.Parse(Regex.Replace(timeStr, @"[^\d]", "")));
			}

			public void ToggleSelected()
			{
				selected = !selected;
			}

			public void ToggleOptional()
			{
				optional = !optional;
			}
		}

		[Serializable]
		[LocalizedType]
		public class Localizations
		{
			public string year = "Year";
			public string years = "Years";
		}
	}
}
