/*
 * Builds Building prefabs from content-creation data in two phases. Construct clones a template
 * GameObject under the mod loader's prefabs folder and records its Building component. LoadData
 * then copies the model's fields onto that Building and the components around it. CCBuildingModel
 * takes its template from a resource and caches component references during Construct. Its
 * LoadData uses those references, so Construct must run on the same instance first. The base
 * LoadData turns names into assets through ContentCreationUtil and wraps icons, sprites and audio
 * in their themed types.
 */
using System.Collections.Generic;
using System.Linq;
using SVGImporter;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	public abstract class CCTemplatedBuildingModelBase : CCBuildingModelBase
	{
		protected abstract Building GetTemplate();

		public override void Construct(List<Object> constructedObjects)
		{
			// Later edits go to this clone, so the template asset loaded by GetTemplate keeps its
			// own values.
			go = Object.Instantiate(GetTemplate().gameObject);
			obj = go.GetComponent<Building>();
			// After parenting, local position, rotation and scale are reset, so the copy sits at
			// the folder's origin whatever the template's transform was.
			go.transform.parent = CachedManagerBehaviour<ModLoader>.instance.prefabsFolder.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			// The Building component is recorded, not its GameObject.
			constructedObjects.Add(obj);

			// The name is set last and replaces the "(Clone)" suffix Unity gives instantiated
			// objects.
			go.name = name;
		}
	}

#pragma warning disable CS0618 // Type or member is obsolete
	[ContentCreationModel(entityType = typeof(Building), registerLookup = false)]
	public class CCBuildingBlankModel : CCBuildingModelBase
	{
	}
#pragma warning restore CS0618 // Type or member is obsolete

	[CCMValidationSkip]
	[ContentCreationModel(entityType = typeof(Building))]
	public class CCBuildingModel : CCTemplatedBuildingModelBase
	{
		/// <summary>
		/// Game data asset name, resolved to a ContextBasedUI in LoadData.
		/// </summary>
		public string contextBasedUI = "BuildingPanel";
		/// <summary>
		/// These four offsets reach the topology only when no topology override is present; see
		/// LoadData.
		/// </summary>
		public int topoXMinOffset;
		public int topoXMaxOffset;
		public int topoYMinOffset;
		public int topoYMaxOffset;
		private BuildingTopologyEntry[] toplogyOverride;
		public string nameFormat = "%n %i";
		public string[] restrictions;

		/// <summary>
		/// Each entry is a name prefix matched against children of the building GameObject.
		/// </summary>
		public string[] parkingPathTransforms = { "ParkingSpot" };
		public CCCBuildingConnectionManagerModel.Connection[] connections;

		private BuildingConnectionManager connectionManager;
		private BuildingTopology topology;
		private OpenContextBasedUIOnClick contextUi;
		private BuildingPlacementValidator placementValidator;
		private BuildingNameGenerator nameGenerator;

		private const string prototypeResourcePath = "Prototypes/BuildingPrototype";

		public override void Construct(List<Object> constructedObjects)
		{
			base.Construct(constructedObjects);

			// LoadData writes to all five of these components, so the prototype is expected to
			// carry each of them.
			connectionManager = go.GetComponent<BuildingConnectionManager>();
			topology = go.GetComponent<BuildingTopology>();
			contextUi = go.GetComponent<OpenContextBasedUIOnClick>();
			placementValidator = go.GetComponent<BuildingPlacementValidator>();
			nameGenerator = go.GetComponent<BuildingNameGenerator>();
		}

		protected override Building GetTemplate()
		{
			// The prototype is loaded from Resources on each call; Construct clones it and never
			// edits it directly.
			return Resources.Load<GameObject>(prototypeResourcePath).GetComponent<Building>();
		}

		public override void LoadData()
		{
			// The base fields, including the visualization, are filled before the
			// building-specific components.
			base.LoadData();

			contextUi.ui = ContentCreationUtil.ResolveGameDataAsset<ContextBasedUI>(contextBasedUI);

			// An empty override counts as absent. For example, with a length-0 override the tiles
			// come from the rectangle given by the four offsets.
			if (toplogyOverride == null || toplogyOverride.Length == 0)
			{
				topology.InitFromRect(topoXMinOffset, topoXMaxOffset, topoYMinOffset, topoYMaxOffset);
			}
			else
			{
				topology.affectedTiles = toplogyOverride;
			}

			// Each restriction name is resolved to a BuildingPlacementRestriction game data asset.
			placementValidator.restrictions = ContentCreationUtil.ResolveGameDataAssets<BuildingPlacementRestriction>(restrictions).ToArray();

			nameGenerator.nameFormat = nameFormat;

			// Where(x => x) uses Unity's implicit bool to drop prefixes with no matching child.
			// With the default {"ParkingSpot"} and no such child, parkingPath becomes an empty
			// array.
			connectionManager.parkingPath = parkingPathTransforms.Select(x => Utils.FindChildWithNameStartingWith(go, x)).Where(x => x).ToArray();
			// Each serialized connection is turned into its runtime form through its own Get.
			connectionManager.connections = connections.Select(x => x.Get()).ToArray();
		}
	}

	/// <summary>
	/// Holds the fields shared by building models and fills the Building itself, leaving component
	/// setup to subclasses.
	/// </summary>
	public class CCBuildingModelBase : CCGameObjectEntityModel<Building>
	{
		public string visualization;
		public string buildingName;
		public string buildingPanelName;
		public string description;
		public float baseCost;
		public string spawnDust;
		public int uiOrder;
		public string svgIcon;
		public string constructionBarIcon;

		[CCMValidationFieldAlias("buildingPanelHeaderImage")]
		public string headerImage;
		public string placementClip;
		public string[] tags;
		public string category;
		/// <summary>
		/// Name prefixes of child objects; children that match are handed to the Building as
		/// objects tied to the running state.
		/// </summary>
		public string[] onlyEnabledOnBuildingRunning =
		{
			"SmokeHighHigh",
			"SmokeHighLow",
			"SmokeHighMedium",
			"SmokeLowHigh",
			"SmokeLowLow",
			"SmokeLowMedium",
			"SmokeMediumHigh",
			"SmokeMediumLow",
			"SmokeMediumMedium"
		};

		public override void LoadData()
		{
			// Runs before the child-name searches further down in this method.
			ContentCreationUtil.AddVisualization(visualization, go);

			obj.buildingName = buildingName;
			obj.buildingPanelName = buildingPanelName;
			obj.description = description;
			obj.baseCost = baseCost;
			// The named asset is resolved as a GameObject, and its ParticleSystem is what the
			// Building stores.
			obj.spawnDust = ContentCreationUtil.ResolveAsset<GameObject>(spawnDust).GetComponent<ParticleSystem>();
			obj.uiOrder = uiOrder;
			obj.svgIcon = new ThemedSVGAsset(ContentCreationUtil.ResolveAsset<SVGAsset>(svgIcon));
			obj.constructionBarIcon = new ThemedSprite(ContentCreationUtil.ResolveAsset<Sprite>(constructionBarIcon));
			obj.buildingPanelHeaderImage = new ThemedSprite(ContentCreationUtil.ResolveAsset<Sprite>(headerImage));
			// Gets null when no placement clip resolves; the themed wrapper is built either way.
			obj.placementAudioEvent = new ThemedAudioEvent(CreatePlacementAudioEvent());
			obj.category = ContentCreationUtil.ResolveGameDataAsset<DataCategory>(category);
			// When tags is null, obj.tags keeps the value it had from the template.
			if (tags != null)
			{
				obj.tags = ContentCreationUtil.ResolveGameDataAssets<BuildingTag>(tags).ToArray();
			}
			// Same prefix matching as the parking spots: children that don't match are dropped,
			// and each match is stored as its GameObject.
			obj.onlyEnabledOnBuildingRunning = onlyEnabledOnBuildingRunning
				.Select(x => Utils.FindChildWithNameStartingWith(go, x)).Where(x => x).Select(x => x.gameObject).ToArray();
			// Whatever flags the template carried are cleared to None.
			obj.buildingStateFlags = BuildingStateFlags.None;
		}

		private AudioEvent CreatePlacementAudioEvent()
		{
			var clip = ContentCreationUtil.ResolveAsset<AudioClip>(placementClip);
			// Unity's null check, so a clip that fails to resolve gives no audio event at all.
			if (!clip)
				return null;

			// Each call creates a new SimpleAudioEvent that holds only this one clip.
			var soundEvent = ScriptableObject.CreateInstance<SimpleAudioEvent>();
			soundEvent.clips = new[] { clip };
			soundEvent.volume = new RangedFloat(1, 1);
			soundEvent.pitch = new RangedFloat(1, 1);
			return soundEvent;
		}
	}
}
