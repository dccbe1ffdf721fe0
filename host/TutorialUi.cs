using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The game scene's objects for tutorials and help: the tutorial targets on the scene's UI
	/// elements (a click on a target is the player's action that a click step waits for), the help
	/// button beside the speed controls, and the help card panel that shows the card HelpManager
	/// shows, with its close and dismiss-for-good buttons; the event system that hands the pointer's
	/// clicks to the UI, and the game's raycaster on these UI roots, which filters them in a tutorial.
	/// </summary>
	public static class TutorialUi
	{
		/// <summary>The guid of the step of data/Tutorial that the fastest speed button is the target of.</summary>
		public const string FastSpeedTarget = "tutorial-fast-speed";

		/// <summary>The guid of the step that the auction panel's bid button is the target of.</summary>
		public const string BidTarget = "tutorial-bid";

		public static void Build(GameObject managers, SpeedControlsViewModel speedControls)
		{
			Transform fast = speedControls.transform.Find("Speed2");
			new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			speedControls.gameObject.AddComponent<RoiGraphicRaycaster>();
			AddTarget<TutorialObjectiveTarget>(fast.GetComponent<Button>(), FastSpeedTarget);
			AddTarget<TutorialObjectiveTarget>(Object.FindObjectOfType<AuctionUIPanel>(true).panel.transform.Find("Bid").GetComponent<Button>(), BidTarget);
			HelpOpener opener = new GameObject("Help").AddComponent<HelpOpener>();
			opener.transform.SetParent(speedControls.transform, false);
			opener.help = Resources.Load<HelpInfo>("Help/GameSpeed");
			opener.gameObject.AddComponent<Button>().onClick.AddListener(opener.OpenHelp);
			opener.gameObject.AddComponent<TutorialIgnoreInputFiltering>();
			CreateHelpCard(managers.GetComponent<HelpManager>());
		}

		/// <summary>
		/// The world generation of a tutorial played on its own world (Tutorial.worldData): that world
		/// is imported, as an exported scenario world is (data/WorldGeneration/Imported); null for a
		/// tutorial on a generated world.
		/// </summary>
		public static WGComposition WorldComposition(Tutorial tutorial)
		{
			if (!tutorial || !tutorial.worldData)
			{
				return null;
			}

			WGComposition composition = ScriptableObject.CreateInstance<WGComposition>();
			foreach (WGOperation operation in Resources.Load<WGComposition>("WorldGeneration/Imported").operations)
			{
				var provider = operation as HardcodedWorldDataProviderWGOperation;
				if (provider)
				{
					provider = Object.Instantiate(provider);
					provider.worldData = tutorial.worldData;
				}

				composition.operations.Add(provider ? provider : operation);
			}

			return composition;
		}

		/// <summary>A target of the step with the guid; clicking the element performs the click as the local player.</summary>
		private static T AddTarget<T>(Button element, string objectiveGuid) where T : TutorialObjectiveTarget
		{
			T target = element.gameObject.AddComponent<T>();
			target.objectiveGuid = objectiveGuid;
			element.onClick.AddListener(() => ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new GameActionPerformedEvent(element.gameObject, Player.localPlayer)));
			return target;
		}

		/// <summary>Hidden until HelpManager shows a card; closing dismisses it for this game, the other button for good.</summary>
		private static void CreateHelpCard(HelpManager help)
		{
			var card = new GameObject("HelpCard", typeof(RoiGraphicRaycaster), typeof(TutorialIgnoreInputFiltering));
			TMPro.TextMeshProUGUI text = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
			text.transform.SetParent(card.transform, false);
			AddButton(card, "Close", help.CloseInfo);
			AddButton(card, "DismissForGood", () => help.DismissGlobal(help.activeInfo));
			card.SetActive(false);
			help.onInfoShownEvent += (info, arguments) =>
			{
				text.text = info.info;
				card.SetActive(true);
			};
			help.onInfoHideEvent += () => card.SetActive(false);
		}

		private static void AddButton(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
		{
			Button button = new GameObject(name).AddComponent<Button>();
			button.transform.SetParent(parent.transform, false);
			button.onClick.AddListener(onClick);
		}
	}
}
