/*
 * Builds a StaticWorldEventData from JSON. The name, description, icon, type and timing are copied
 * or resolved, and each of the three difficulty levels is converted through
 * WorldEventDataDifficulty.Get. Each difficulty converts its effects, and each effect in turn
 * converts whichever of its four filter objects the JSON supplies. The filters share a small class
 * chain, so the product, building and recipe filters all carry an amount written as an enum name,
 * while the network filter carries only a network string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SVGImporter;
using System.Linq;

namespace BelnoTor.ContentCreationModels {
    [ContentCreationModel(entityType = typeof(StaticWorldEventData))]
    public class CCWorldEventDataModel : CCSingleSOModel<StaticWorldEventData> {
        [CCMValidationFieldAlias(nameof(StaticWorldEventData.eventName))]
        public string displayName;
        public string description;
        [CCMValidationFieldAlias(nameof(StaticWorldEventData.icon))]
        public string svgIcon;
        /// <summary>
        /// An event whose JSON gives no type is Neutral.
        /// </summary>
        public WorldEventType type = WorldEventType.Neutral;

        public int when;
        public WorldEventDataDifficulty easy;
        public WorldEventDataDifficulty normal;
        public WorldEventDataDifficulty hard;

        public override void LoadData() {
            obj.eventName = displayName;
            obj.description = description;
            obj.icon = ContentCreationUtil.ResolveAsset<SVGAsset>(svgIcon);
            obj.type = type;
            obj.when = when;
            // All three difficulty levels must appear in the JSON, since each one is converted by
            // calling its Get.
            obj.easy = easy.Get();
            obj.normal = normal.Get();
            obj.hard = hard.Get();
        }

        /// <summary>
        /// Per-difficulty settings. Both duration bounds default to 1 when omitted, and effects
        /// must be present, because Select is applied to it directly.
        /// </summary>
        public class WorldEventDataDifficulty {
            public int durationMin = 1;
            public int durationMax = 1;
            public WorldEventEffectData[] effects;

            public BelnoTor.WorldEventDataDifficulty Get() => new BelnoTor.WorldEventDataDifficulty {
                durationMin = durationMin,
                durationMax = durationMax,
                effects = effects.Select(x => x.Get()).ToList()
            };
        }

        /// <summary>
        /// Empty root of the filter classes, shared by the network filter and by the filters with
        /// an amount.
        /// </summary>
        public class WorldEventEffectFilter { }
        public class WorldEventEffectFilterWithAmount : WorldEventEffectFilter {
            /// <summary>
            /// amount is read and written as the enum member's name, not its number.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public WorldEventEffectFilterAmount amount;
        }
        public class WorldEventProductFilter : WorldEventEffectFilterWithAmount {
            public bool fromAll;
            public string[] fromProducts;
            public string[] fromTags;
            public string[] categoryRestrictions;

            /// <summary>
            /// Resolves category restrictions as DataCategory, products as ProductDefinition and
            /// tags as ProductTag, and copies fromAll and amount as given.
            /// </summary>
            public BelnoTor.WorldEventProductFilter Get() => new BelnoTor.WorldEventProductFilter {
                fromAll = fromAll,
                amount = amount,
                categoryRestrictions = ContentCreationUtil.ResolveGameDataAssets<DataCategory>(categoryRestrictions).ToArray(),
                fromProducts = ContentCreationUtil.ResolveGameDataAssets<ProductDefinition>(fromProducts).ToArray(),
                fromTags = ContentCreationUtil.ResolveGameDataAssets<ProductTag>(fromTags).ToArray(),
            };
        }
        public class WorldEventBuildingFilter : WorldEventEffectFilterWithAmount {
            public bool fromAll;
            public string[] fromBuildings;
            public string[] fromTags;
            
            /// <summary>
            /// Resolves buildings as Building and tags as BuildingTag, which are tag types separate
            /// from the product filter's.
            /// </summary>
            public BelnoTor.WorldEventBuildingFilter Get() => new BelnoTor.WorldEventBuildingFilter {
                fromAll = fromAll,
                amount = amount,
                fromBuildings = ContentCreationUtil.ResolveGameDataAssets<Building>(fromBuildings).ToArray(),
                fromTags = ContentCreationUtil.ResolveGameDataAssets<BuildingTag>(fromTags).ToArray(),
            };
        }
        public class WorldEventRecipeFilter : WorldEventEffectFilterWithAmount {
            public bool fromAll;
            public string[] fromRecipes;
            
            public BelnoTor.WorldEventRecipeFilter Get() => new BelnoTor.WorldEventRecipeFilter {
                fromAll = fromAll,
                amount = amount,
                fromRecipes = ContentCreationUtil.ResolveGameDataAssets<Recipe>(fromRecipes).ToArray(),
            };
        }
        public class WorldEventNetworkFilter : WorldEventEffectFilter {
            public string network;

            /// <summary>
            /// Unlike the other filters, the network is passed on as a plain string and is not
            /// resolved to an asset.
            /// </summary>
            public BelnoTor.WorldEventNetworkFilter Get() => new BelnoTor.WorldEventNetworkFilter {
                network = network,
            };
        }

        /// <summary>
        /// One effect of a world event. type and whereFilter are read from enum names, like the
        /// filters' amount, and modifier is copied as a whole number.
        /// </summary>
        public class WorldEventEffectData {
            [JsonConverter(typeof(StringEnumConverter))]
            public WorldEventEffectType type;
            public int modifier;

            [JsonConverter(typeof(StringEnumConverter))]
            public WorldEventEffectWhereFilter whereFilter;
            public WorldEventProductFilter productFilter;
            public WorldEventBuildingFilter buildingFilter;
            public WorldEventRecipeFilter recipeFilter;
            public WorldEventNetworkFilter networkFilter;

            /// <summary>
            /// A filter that is missing from the JSON is left empty, as the engine leaves it, so an
            /// effect need only give the filters its type uses.
            /// </summary>
            public BelnoTor.WorldEventEffectData Get() => new BelnoTor.WorldEventEffectData {
                type = type,
                modifier = modifier,
                whereFilter = whereFilter,
                productFilter = productFilter?.Get() ?? new BelnoTor.WorldEventProductFilter(),
                buildingFilter = buildingFilter?.Get() ?? new BelnoTor.WorldEventBuildingFilter(),
                networkFilter = networkFilter?.Get() ?? new BelnoTor.WorldEventNetworkFilter(),
                recipeFilter = recipeFilter?.Get() ?? new BelnoTor.WorldEventRecipeFilter(),
            };
        }
    }
}
