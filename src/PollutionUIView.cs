/*
 * Exposes read-only display values for a pollution-cleaning building's panel, taken from
 * moduleTarget and the building. Most properties fall back to an empty string, zero or a default
 * colour when moduleTarget or building is missing. Resource icon, usage and stored amount all read
 * the first product entry. Efficiency text and colour come from a BuildingEfficiency component
 * fetched through a LazyComponentRef.
 */
using System.Linq;
using SVGImporter;
using TMPro;
using UnityEngine;

namespace BelnoTor
{
	[LocalizedType]
	public class PollutionUIView : BuildingPanelModuleViewModel<PollutionManagementBuilding>
	{
		public GeneralLocalizations generalLocalizations;

		public SVGAsset groundTargetIcon;

		public SVGAsset waterTargetIcon;

		/// <summary>
		/// resourceIcon, resourceUsage and resourceAmount all read entries[0]; hasProduct reports
		/// whether any entry exists.
		/// </summary>
		public SVGAsset resourceIcon => moduleTarget?.products.entries[0].definition.svgIcon;

		public int resourceUsage => moduleTarget?.products.entries[0].amount ?? 0;

		public int resourceAmount => building?.storage.Count(moduleTarget.products.entries[0].definition) ?? 0;

		public SVGAsset cleanTypeIcon
		{
			get
			{
				// Any terrain other than WATER, including ALL and a missing target, shows the
				// ground icon.
				if (!(moduleTarget?.terrain == PollutionManager.Terrain.WATER))
				{
					return groundTargetIcon;
				}
				return waterTargetIcon;
			}
		}

		public string cleanTypeName
		{
			get
			{
				if (!moduleTarget)
				{
					return string.Empty;
				}
				if (moduleTarget.terrain == PollutionManager.Terrain.ALL)
				{
					return generalLocalizations.terrain.all;
				}
				if (moduleTarget.terrain == PollutionManager.Terrain.GROUND)
				{
					return generalLocalizations.terrain.ground;
				}
				if (moduleTarget.terrain == PollutionManager.Terrain.WATER)
				{
					return generalLocalizations.terrain.water;
				}
				// A terrain value outside ALL, GROUND and WATER yields the literal "None", not a
				// localized string.
				return "None";
			}
		}

		public bool hasProduct => moduleTarget?.products.entries.Count > 0;

		public int daysToCleanup => moduleTarget?.daysToCleanup ?? 0;

		public string cleanAmount
		{
			get
			{
				if (!moduleTarget)
				{
					return string.Empty;
				}
				// Divides the clean amount by the cleanup days and formats it as a percentage with
				// two decimals. For example, 0.3 over 10 days gives 0.03, shown as about "3.00 %"
				// depending on culture.
				return (moduleTarget.GetCleanAmount() / (float)moduleTarget.daysToCleanup).ToString("P2");
			}
		}

		public float cleanProgress => moduleTarget?.cleanProgress ?? 0f;

		public int cleanDaysRemaining
		{
			get
			{
				if (!moduleTarget)
				{
					return 0;
				}
				// Rounds up the progress fraction times the cleanup days. For example, 0.42 × 10 =
				// 4.2 gives 5.
				return Mathf.CeilToInt(moduleTarget.cleanProgress * moduleTarget.daysToCleanup);
			}
		}

		[Header("Cleaning levels text")]
		public string cleaningLevelNone;

		public string cleaningLevelLow;

		public string cleaningLevelMedium;

		public string cleaningLevelHigh;

		public string cleaningLevelVeryHigh;

		public string cleaningGeneratedLevel
		{
			get
			{
				float currentCleanAmount = 0f;
				if (moduleTarget)
				{
					currentCleanAmount = moduleTarget.GetCleanAmount();
				}
				// The thresholds are strict. Exactly 0.5 gives High, exactly 0.25 gives Medium,
				// and 0 or no target gives None.
				if (currentCleanAmount > 0.5f)
				{
					return cleaningLevelVeryHigh;
				}
				if (currentCleanAmount > 0.25f)
				{
					return cleaningLevelHigh;
				}
				if (currentCleanAmount > 0.15f)
				{
					return cleaningLevelMedium;
				}
				if (currentCleanAmount > 0f)
				{
					return cleaningLevelLow;
				}
				return cleaningLevelNone;
			}
		}

		private LazyComponentRef<BuildingEfficiency> _efficiency;

		public string efficiencyPercentage
		{
			get
			{
				if (building)
				{
					// Floors the efficiency as a percentage. For example, 0.876 gives 87.6, which
					// floors to "87%".
					return Mathf.FloorToInt(_efficiency.Get(building).efficiency * 100f) + "%";
				}
				return "0%";
			}
		}

		private readonly Color _efficiencyNormalColor = new Color(200f / 255f, 124f / 255f, 13f / 255f);

		private readonly Color _efficiencyNegativeColor = new Color(0.8014706f, 0.04714533f, 0.04714533f);

		private readonly Color _efficiencyPositiveColor = new Color(38f / 255f, 191f / 255f, 73f / 255f);

		public Color efficiencyTextColor
		{
			get
			{
				if (!building)
				{
					return _efficiencyNormalColor;
				}
				float efficiencyMultiplier = _efficiency.Get(building).efficiencyMultiplier;
				// A multiplier of exactly 1 keeps the normal colour; only values above or below 1
				// switch to green or red.
				if (efficiencyMultiplier > 1f)
				{
					return _efficiencyPositiveColor;
				}
				if (efficiencyMultiplier < 1f)
				{
					return _efficiencyNegativeColor;
				}
				return _efficiencyNormalColor;
			}
		}
	}
}
