/*
 * Connects the built-in construction bar commands found in game data to their handlers and
 * predicates, and fills the shared construction bar menu with building categories, connectivity
 * networks, overpasses and tunnels, or terraforming actions. Awake registers every command whose
 * behaviour is not NONE and subscribes to menu, build and edit-mode events; Start adds the escape
 * handler; OnDestroy removes the subscriptions. Every menu-opening command goes through
 * ToggleMenu, which records the opening command in _menuCommand. That field is cleared when the
 * menu reports it closed, and it drives the active state, help and toggling. Entering most edit
 * modes, pressing escape or building the HQ closes the menu, while a fresh world opens the
 * administrative or scenario-editor menu when no HQ exists yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Blueprints;

namespace BelnoTor
{
	[LocalizedType]
	public class ConstructionBarBuiltInBehaviours : MonoBehaviour, ILateWorldReadyListener
	{
		
		/// <summary>
		/// View model whose single menu is reused by every command here: each open clears it and
		/// refills it with groups.
		/// </summary>
		public ConstructionBarViewModel constructionBar;
		
		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory administrativeCategory;
	
		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory factoriesCategory;
	
		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory farmsCategory;

		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory gatherersCategory;

		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory logisticsCategory;
		
		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory pollutionCategory;
		
		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory prototypeFacilitiesCategory;
		
		/// <summary>
		/// Compared with a built building's prefab and with the prefab being placed, to tell HQ
		/// placement apart from other construction.
		/// </summary>
		[GameDataObjectProperty(typeof(Building))]
		public Building hqBuilding;

		[GameDataObjectProperty(typeof(ConstructionBarCommand))]
		[FormerlySerializedAs("executeOnNewWorld")]
		public ConstructionBarCommand openAdministrativeMenuCommand;

		[GameDataObjectProperty(typeof(ConstructionBarCommand))]
		public ConstructionBarCommand scenarioEditorOpenMenuCommand;
		
		/// <summary>
		/// Group titles for the connectivity menus; the overpasses-and-tunnels group title joins
		/// the bridges and tunnels names with " &amp; ".
		/// </summary>
		public string bridgesMenuName;
		public string standardNetworksMenuName;
		public string tunnelsMenuName;
		public string terraformingMenuName;
		
		[GameDataObjectProperty(typeof(AudioEvent))]
		public AudioEvent menuCloseAudioEvent;
		[GameDataObjectProperty(typeof(AudioEvent))]
		public AudioEvent menuOpenAudioEvent;
		
		/// <summary>
		/// Handed to every building entry the category menus create.
		/// </summary>
		[SerializeField, FormerlySerializedAs("_buildingMissingIcon")]
		private Sprite _teaserBuildingPlaceholderIcon;

		// Private state
		private ConstructionBarCommand _menuCommand;

		//for connectivity networks: we store information about current network here so that we can switch networks by pressing
		//a hotkey repeatedly
		private ConnectivityNetwork _networkToBuild;
		/// <summary>
		/// Filled from the connectivity build mode each time it is enabled; null until that first
		/// happens, which makes the networks hotkey fall back to opening the menu.
		/// </summary>
		private int _networkTierToBuild;
		private bool _builtOneWayPath;
		
		/// <summary>
		/// INCLUDE_CHILDREN lets categories below the root pass the filter; CREATE_CHILD_CATEGORIES
		/// gives each passing category its own group instead of merging descendants into the root
		/// group. DEFAULT sets both bits (value 3).
		/// </summary>
		[Flags]
		private enum BuildingMenuOptions
		{
			NONE = 0,

			INCLUDE_CHILDREN = 1 << 0,
			CREATE_CHILD_CATEGORIES = 1 << 1,

			DEFAULT = INCLUDE_CHILDREN | CREATE_CHILD_CATEGORIES,
		}

		/// <summary>
		/// True only when difficulty settings show help buttons, a menu command is open, and that
		/// command has help. Commands flagged showHelpOnAllLocked show it only while every entry in
		/// every group of the open menu is locked.
		/// </summary>
		public bool hasHelp
		{
			get
			{
				if (!ManagerBehaviour<GameParametersManager>.instance.difficulty.showHelpButtons)
					return false;

				if (!_menuCommand)
					return false;

				if (_menuCommand.showHelpOnAllLocked)
					if (constructionBar.menu.groups.Any(g => g.entries.Any(e => !e.isLocked)))
						return false;

				// The help reference is turned into a bool the same way ShowHelp tests it.
				return _menuCommand?.help;
			}
		}

		private void Awake()
		{
			// Commands are registered before the event subscriptions, so the bar has its delegates
			// before any mode event can arrive.
			RegisterBuiltInCommands();
			constructionBar.menuOpenedOrClosed += OnConstructioBarMenuOpenedOrClosed;
			BuildingConstructionBarMenuEntryViewModel.built += OnBuilt;
			// This is subscribed before OnEditModeEnabled on the same event, so the network choice
			// is remembered before the menu is closed.
			BuildModeConnectivityNetwork.instance.modeEnabled += OnConnectivityNetworkBuildModeEnabled;
			BuildBuildingMode.instance.modeEnabled += OnBuildModeEnabled;
			BuildModeConnectivityNetwork.instance.modeEnabled += OnEditModeEnabled;
			TerraformingEditMode.instance.modeEnabled += OnEditModeEnabled;
		}

		private void Start()
		{
			// Escape reaches OnEscape through this registration with priority 300; OnEscape
			// reports whether it consumed the key.
			ManagerBehaviour<EscapeControl>.instance.RegisterHandler(OnEscape, 300);
		}

		private void OnDestroy()
		{
			// Singleton instances may already be gone during teardown, so each unsubscribe from a
			// mode is guarded.
			if (BuildModeConnectivityNetwork.instance)
			{
				BuildModeConnectivityNetwork.instance.modeEnabled -= OnConnectivityNetworkBuildModeEnabled;
			}
			
			BuildingConstructionBarMenuEntryViewModel.built -= OnBuilt;
			constructionBar.menuOpenedOrClosed -= OnConstructioBarMenuOpenedOrClosed;
			
			if (BuildBuildingMode.instance)
			{
				BuildBuildingMode.instance.modeEnabled -= OnBuildModeEnabled;
			}
			
			if (BuildModeConnectivityNetwork.instance)
			{
				BuildModeConnectivityNetwork.instance.modeEnabled -= OnEditModeEnabled;
			}

			if (TerraformingEditMode.instance)
			{
				TerraformingEditMode.instance.modeEnabled -= OnEditModeEnabled;
			}
		}

		void OnConstructioBarMenuOpenedOrClosed(ConstructionBarMenuViewModel menu, bool isOpen)
		{
			// Only a close resets _menuCommand; an open leaves it as ToggleMenu set it.
			if (!isOpen)
			{
				_menuCommand = null;
			}
		}

		private void RegisterBuiltInCommands()
		{
			// Each command asset with a non-NONE behaviour gets handlers; its behaviour selects
			// them in RegisterCommand.
			foreach (ConstructionBarCommand c in GameData.instance.GetAssetsRO(typeof(ConstructionBarCommand)))
			{
				if (c.behaviour != ConstructionBarCommandBehaviour.NONE)
				{
					RegisterCommand(c);
				}
			}
		}

		private void OnConnectivityNetworkBuildModeEnabled(EditMode editMode)
		{
			_networkToBuild = BuildModeConnectivityNetwork.instance.network;
			_networkTierToBuild = BuildModeConnectivityNetwork.instance.tier;
			_builtOneWayPath = BuildModeConnectivityNetwork.instance.oneWay;
		}

		/// <summary>
		/// Starts from defaults (no-op execute, enabled after the HQ exists, active while its own
		/// menu is open, always visible), and each behaviour overrides only what differs. A
		/// behaviour missing from the switch is still registered, with those defaults.
		/// </summary>
		private void RegisterCommand(ConstructionBarCommand command)
		{
			ConstructionBar.ExecuteCommandDelegate executeCommand = DoNothing;
			ConstructionBar.CommandIsEnanbled isEnabled = PlayerBuiltHq;
			ConstructionBar.CommandIsActiveDelegate isActive = IsMenuCommandActive;
			ConstructionBar.CommandIsVisibleDelegate isVisible = AlwaysVisible;

			switch (command.behaviour)
			{
			// The same predicate is used for enabled and visible, so this button exists only
			// before the HQ is built and outside the scenario editor.
			case ConstructionBarCommandBehaviour.OPEN_ADMINISTRATIVE_BUILDINGS_MENU:
				executeCommand = ExecuteOpenAdministrativeMenuCommand;
				isEnabled = AdministrativeMenuEnabled;
				isVisible = AdministrativeMenuEnabled;
				break;

			case ConstructionBarCommandBehaviour.OPEN_FACTORIES_MENU:
				executeCommand = ExecuteOpenFactoriesMenuCommand;
				break;

			case ConstructionBarCommandBehaviour.OPEN_FARMS_MENU:
				executeCommand = ExecuteOpenFarmsMenuCommand;
				break;

			case ConstructionBarCommandBehaviour.OPEN_GATHERERS_MENU:
				executeCommand = ExecuteOpenGatherersMenuCommand;
				break;

			case ConstructionBarCommandBehaviour.OPEN_LOGISTICS_MENU:
				executeCommand = ExecuteOpenLogisticsBuildingsMenuCommand;
				break;

			case ConstructionBarCommandBehaviour.OPEN_NETWORKS_MENU:
				executeCommand = ExecuteOpenNetworksMenuCommand;
				break;

			case ConstructionBarCommandBehaviour.OPEN_PROTOTYPE_FACILITIES_MENU:
				executeCommand = ExecuteOpenPrototypeFacilitiesMenuCommand;
				break;

			case ConstructionBarCommandBehaviour.OPEN_TERRAFORMING_MENU:
				executeCommand = ExecuteOpenTerraformingMenuCommand;
				isEnabled = TerraformingMenuCommandIsEnabled;
				break;

			case ConstructionBarCommandBehaviour.START_DEMOLISH_MODE:
				executeCommand = ExecuteStartDemolishModeCommand;
				isActive = IsStartDemolishModeCommandActive;
				isEnabled = IsStartDemolishModeCommandEnabled;
				break;

			case ConstructionBarCommandBehaviour.START_EYEDROPPER_MODE:
				executeCommand = ExecuteStartEyedropperModeCommand;
				isActive = IsStartEyedropperModeCommandActive;
				break;
			
			case ConstructionBarCommandBehaviour.UNDO:
				executeCommand = ExecuteUndoCommand;
				isEnabled = IsUndoCommandEnabled;
				// Undo is a one-shot action, never shown as a toggled-on button.
				isActive = NeverActive;
				break;

			case ConstructionBarCommandBehaviour.OPEN_POLLUTION_MENU:
				executeCommand = ExecuteOpenPollutionBuildingsMenuCommand;
				// Hidden, not just disabled, when the difficulty has no pollution.
				isVisible = IsPollutionEnabled;
				break;

			case ConstructionBarCommandBehaviour.OPEN_OVERPASSES_AND_TUNNELS_MENU:
				executeCommand = ExecuteOpenOverpassesAndTunnelsMenuCommand;
				isEnabled = OverpassesAndTunnelsCommandsEnabled;
				break;
				
			case ConstructionBarCommandBehaviour.START_QUERY_TOOL:
				executeCommand = ExecuteStartQueryToolsMenuCommand;
				isActive = IsStartQueryToolCommandActive;
				break;
			case ConstructionBarCommandBehaviour.TOGGLE_BLUEPRINTS_MENU:
				executeCommand = ExecuteToggleBlueprintsMenuCommand;
				break;
			}

			ConstructionBar.RegisterCommand(command, executeCommand, isEnabled, isActive, isVisible);
		}

		private void ExecuteOpenAdministrativeMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			OpenBuildingMenu(
				command,
				administrativeCategory,
				options: BuildingMenuOptions.DEFAULT,
				excludedCategories: null
				);
		}

		private void ExecuteOpenFactoriesMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			// Prototype facilities are left out of the factories menu; they have their own command
			// and category.
			var excludedCategories = ListPool<DataCategory>.Get();
			excludedCategories.Add(prototypeFacilitiesCategory);

			OpenBuildingMenu(
				command,
				factoriesCategory,
				BuildingMenuOptions.DEFAULT,
				excludedCategories
				);

			ListPool<DataCategory>.Return(excludedCategories);
		}

		private void ExecuteOpenFarmsMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			OpenBuildingMenu(
				command,
				farmsCategory,
				options: BuildingMenuOptions.DEFAULT,
				excludedCategories: null
				);
		}
		
		private void ExecuteOpenGatherersMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			OpenBuildingMenu(
				command,
				gatherersCategory,
				options: BuildingMenuOptions.DEFAULT,
				excludedCategories: null
				);
		}

		private void ExecuteOpenPollutionBuildingsMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			// Without CREATE_CHILD_CATEGORIES, child categories are collapsed, so every pollution
			// building lands in one root group.
			OpenBuildingMenu(
				command,
				pollutionCategory,
				BuildingMenuOptions.INCLUDE_CHILDREN
				);
		}

		private void ExecuteOpenLogisticsBuildingsMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			OpenBuildingMenu(
				command,
				logisticsCategory,
				BuildingMenuOptions.INCLUDE_CHILDREN
				);
		}

		private void ExecuteOpenOverpassesAndTunnelsMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			OpenOverpassesAndTunnelsMenu(command);
		}

		private void ExecuteStartQueryToolsMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			// Flips the query tool on or off; IsStartQueryToolCommandActive reports the same flag,
			// so the button mirrors it.
			ManagerBehaviour<QueryToolUI>.instance.active = !ManagerBehaviour<QueryToolUI>.instance.active;
		}

		private bool IsStartQueryToolCommandActive(ConstructionBarCommand command)
		{
			return ManagerBehaviour<QueryToolUI>.instance.active;
		}

		/// <summary>
		/// A click always toggles the standard networks menu. A hotkey press with a remembered
		/// network instead works with the build mode directly: it cycles tiers if that network is
		/// already being built, otherwise it restarts building the remembered network, tier and
		/// one-way setting.
		/// </summary>
		private void ExecuteOpenNetworksMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			Debug.Log("Executed command " + command.name);
			
			bool networkIsPreset = _networkToBuild;
			if (!fromHotkey || !networkIsPreset)
			{
				OpenStandardNetworksMenu(command);
			}
			else
			{
				BuildModeConnectivityNetwork buildMode =BuildModeConnectivityNetwork.instance;
				bool isConnectivityBuildModeEnabled = buildMode.enabled;
				// One-way is not part of this match; only tier and network are compared.
				bool isSameNetworkEnabled = buildMode.tier == _networkTierToBuild && buildMode.network == _networkToBuild;
				if (isConnectivityBuildModeEnabled && isSameNetworkEnabled)
				{
					List<StandardNetworkConstructionBarMenuEntryViewModel> unlockedGroups = GetConnectivityNetworkGroups().Where(g => !g.isLocked).ToList();
					int indexOfCurrentGroup = unlockedGroups.FindIndex(g => g.isActive);
					// Steps to the unlocked entry after the active one, wrapping around. Example:
					// with 3 unlocked entries and index 2 active, (2+1)%3 selects index 0. When
					// none is active, FindIndex gives -1 and index 0 is chosen.
					StandardNetworkConstructionBarMenuEntryViewModel selectedGroupToActivate = unlockedGroups[(indexOfCurrentGroup+1) % unlockedGroups.Count];
					if (!selectedGroupToActivate.isActive)
					{
						selectedGroupToActivate.Invoke();
					}
				}
				else
				{
					// Only used to find a display name for the build mode; if no entry matches all
					// three values, the name "Error" is passed instead.
					StandardNetworkConstructionBarMenuEntryViewModel networkToSwitch = GetConnectivityNetworkGroups().ToList().Find(
						g => g.network.network == _networkToBuild && 
						g.tier.tier == _networkTierToBuild &&
						g.isOneWay == _builtOneWayPath);
					buildMode.PrepareAndStartMode(_networkToBuild, networkToSwitch?.name??"Error", _networkTierToBuild, _builtOneWayPath);
				}
			}
		}

		private void ExecuteOpenPrototypeFacilitiesMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			OpenBuildingMenu(
				command,
				prototypeFacilitiesCategory
				);
		}

		private void ExecuteOpenTerraformingMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			OpenTerraformingMenu(command);
		}

		private void ExecuteToggleBlueprintsMenuCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			ToggleBlueprintsMenu(command);
		}

		private bool TerraformingMenuCommandIsEnabled(ConstructionBarCommand command)
		{
			// The scenario editor can terraform before any HQ exists.
			return PlayerBuiltHq(command) || ManagerBehaviour<ScenarioManager>.instance.isEditing;
		}

		private bool IsMenuCommandActive(ConstructionBarCommand command)
		{
			return _menuCommand == command;
		}

		private void ExecuteStartDemolishModeCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			DemolishBuildMode.instance.StartMode();
		}

		private bool IsStartDemolishModeCommandActive(ConstructionBarCommand command)
		{
			return DemolishBuildMode.instance.enabled;
		}

		private bool IsStartDemolishModeCommandEnabled(ConstructionBarCommand command)
		{
			// In play, demolition needs both the HQ and the demolish manager's permission; the
			// scenario editor bypasses both.
			return ((PlayerBuiltHq(command) && ManagerBehaviour<DemolishManager>.instance.AllowDemolish()) || ManagerBehaviour<ScenarioManager>.instance.isEditing);
		}

		private void ExecuteStartEyedropperModeCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			BuildEyedropperMode.instance.StartMode();
		}

		private bool IsStartEyedropperModeCommandActive(ConstructionBarCommand command)
		{
			return BuildEyedropperMode.instance.enabled;
		}

		private bool IsPollutionEnabled(ConstructionBarCommand command)
		{
			return ManagerBehaviour<GameParametersManager>.instance.difficulty.pollutionIntensity > 0;
		}

		private void ExecuteUndoCommand(ConstructionBarCommand command, bool fromHotkey)
		{
			ManagerBehaviour<BuildModeUndo>.instance.UndoLastAction();
		}
		
		private bool IsUndoCommandEnabled(ConstructionBarCommand command)
		{
			return ManagerBehaviour<BuildModeUndo>.instance.canUndo;
		}

		private void DoNothing(ConstructionBarCommand command, bool fromHotkey)
		{
		}

		private bool PlayerBuiltHq(ConstructionBarCommand command)
		{
			// False when there is no local player, so HQ-gated commands stay disabled until one
			// exists.
			return Player.localPlayerExists && Player.localPlayer.hqBuilt;
		}

		private bool PlayerDidntBuildHqYet(ConstructionBarCommand command)
		{
			return !PlayerBuiltHq(command);
		}

		private bool AdministrativeMenuEnabled(ConstructionBarCommand command)
		{
			return PlayerDidntBuildHqYet(command) && !ManagerBehaviour<ScenarioManager>.instance.isEditing;
		}

		private bool NeverActive(ConstructionBarCommand command)
		{
			return false;
		}

		private bool AlwaysVisible(ConstructionBarCommand command)
		{
			return true;
		}

		/// <summary>
		/// Fills the menu with one group per category that passes the filters, in uiOrder order.
		/// When ToggleMenu closed the menu instead, or refused because allowToggle is false and a
		/// menu is already open, nothing is built. Only buildable buildings are listed, and
		/// categories left empty get no group.
		/// </summary>
		private void OpenBuildingMenu(ConstructionBarCommand command, DataCategory buildingCategory, BuildingMenuOptions options = BuildingMenuOptions.DEFAULT, List<DataCategory> excludedCategories = null, bool allowToggle = true)
		{
			if (!ToggleMenu(command, allowToggle))
			{
				return;
			}

			List<BuildingConstructionBarMenuEntryViewModel> allEntries = ListPool<BuildingConstructionBarMenuEntryViewModel>.Get();

			System.Collections.Generic.IEnumerable<DataCategory> categories = GameData.instance
				.GetAssetsRO(typeof(DataCategory), "buildingCategories")
				.OfType<DataCategory>()
				.OrderBy(c => c.uiOrder);
			foreach (DataCategory c in categories)
			{
				if (excludedCategories != null && excludedCategories.Contains(c))
				{
					continue;
				}

				bool includeChildren = ((options & BuildingMenuOptions.INCLUDE_CHILDREN) != 0);
				// The root category always qualifies; other categories qualify only when
				// INCLUDE_CHILDREN is set and they lie within the root.
				bool fitsRootCriteria = c == buildingCategory || ((includeChildren == true) && c.IsInCategory(buildingCategory));
				if (!fitsRootCriteria)
				{
					continue;
				}

				// Check if we can use subcategories or if we must put all buildings directly into the root category
				bool useAllSubCategories = ((options & BuildingMenuOptions.CREATE_CHILD_CATEGORIES) != 0);
				if (c != buildingCategory && !useAllSubCategories)
				{
					continue;
				}

				// Find the buildings to display in this category
				List<Building> buildings = ListPool<Building>.Get();
				if (useAllSubCategories)
				{
					// With per-category groups, each group holds only the assets GameData returns
					// for that exact category.
					buildings = GameData.instance.GetAssets(c, buildings);
				}
				else
				{
					ReadOnlyList<UnityEngine.Object> db = GameData.instance.GetAssetsRO(typeof(Building));
					foreach (Building building in db)
					{
						if (building.category && building.category.IsInCategory(c))
						{
							buildings.Add(building);
						}
					}
				}

				buildings.RemoveAll(b => !ManagerBehaviour<BuildingManager>.instance.CanBuild(b));

				if (buildings.Count == 0)
				{
					continue;
				}

				ConstructionBarMenuEntryGroup group = constructionBar.menu.AddGroup(c.categoryName);

				foreach (Building b in buildings)
				{
					BuildingConstructionBarMenuEntryViewModel entry = new BuildingConstructionBarMenuEntryViewModel(b, _teaserBuildingPlaceholderIcon);
					group.AddEntry(entry);
					allEntries.Add(entry);
				}
			}

			// Listeners get every entry created in this call, across all groups; the list goes
			// back to ListPool straight after the dispatch.
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent<BuildMenuOpenEvent>(new BuildMenuOpenEvent(command, allEntries));

			ListPool<BuildingConstructionBarMenuEntryViewModel>.Return(allEntries);
		}

		private void OnBuilt(Building building)
		{
			// Only the HQ closes the menu, which ends the start-of-game administrative menu once
			// the HQ is placed.
			if (building.prefab != hqBuilding)
				return;

			constructionBar.menu.Close();
		}

		private delegate IConstructionBarMenuEntry EntryFactoryFunc(ConnectivityNetworkUiConfig network, ConnectivityNetworkUiConfig.TierConfig tier);
		private delegate ConnectivityNetworkUiConfig.TierConfig[] TierGetterFunc(ConnectivityNetworkUiConfig network);

		private void OpenStandardNetworksMenu(ConstructionBarCommand command)
		{
			OpenConnectivityNetworksMenu(command, standardNetworksMenuName);
		}

		private void OpenOverpassesAndTunnelsMenu(ConstructionBarCommand command)
		{
			if (!ToggleMenu(command))
				return;

			// A single group holds every bridge and tunnel entry.
			string groupName = bridgesMenuName + " & " + tunnelsMenuName;
			ConstructionBarMenuEntryGroup group = constructionBar.menu.AddGroup(groupName);

			IEnumerable<ConnectivityNetworkConstructionBarMenuEntryViewModel> entries = GetOverpassesAndTunnelsMenuGroups();
			foreach (var entry in entries)
				group.AddEntry(entry);
		}

		/// <summary>
		/// Lazy iterator: all overpass entries for every network come first, then all tunnel
		/// entries, both in uiOrder. A network with one-way enabled adds a one-way variant built
		/// from its last standard tier. The pooled network list is returned only when enumeration
		/// runs to the end.
		/// </summary>
		IEnumerable<ConnectivityNetworkConstructionBarMenuEntryViewModel> GetOverpassesAndTunnelsMenuGroups()
		{
			List<ConnectivityNetworkUiConfig> networks = GameData.instance.GetAssets<ConnectivityNetworkUiConfig>();
			networks.Sort((x, y) => x.uiOrder.CompareTo(y.uiOrder));

			foreach (ConnectivityNetworkUiConfig network in networks)
			{
				foreach (ConnectivityNetworkUiConfig.TierConfig tier in network.bridgeTiers)
				{
					yield return new OverpassesConstructionBarMenuEntryViewModel(network, tier);
				}

				if (network.oneWay.enabled)
				{
					OverpassesConstructionBarMenuEntryViewModel overpasses = new OverpassesConstructionBarMenuEntryViewModel(network,
						network.tiers[network.tiers.Length - 1], network.oneWayBridges);
					yield return overpasses;
				}
			}
			foreach (ConnectivityNetworkUiConfig network in networks)
			{
				foreach (ConnectivityNetworkUiConfig.TierConfig tier in network.tunnelTiers)
				{
					yield return new TunnelConstructionBarMenuEntryViewModel(network, tier);
				}

				if (network.oneWay.enabled)
				{
					TunnelConstructionBarMenuEntryViewModel tunnels = new TunnelConstructionBarMenuEntryViewModel(network,
						   network.tiers[network.tiers.Length - 1], WormholeType.TUNNEL, network.oneWayTunnels);
					yield return tunnels;
				}
			}
			
			ListPool<ConnectivityNetworkUiConfig>.Return(networks);
		}

		private void OpenConnectivityNetworksMenu(ConstructionBarCommand command, string groupName)
		{
			if (!ToggleMenu(command))
				return;

			ConstructionBarMenuEntryGroup group = constructionBar.menu.AddGroup(groupName);

			IEnumerable<StandardNetworkConstructionBarMenuEntryViewModel> entries = GetConnectivityNetworkGroups();
			foreach (var entry in entries)
				group.AddEntry(entry);
		}

		/// <summary>
		/// Lazy iterator yielding, per network in uiOrder, one entry for each tier and then a
		/// one-way entry if enabled. The network list returns to the pool only after full
		/// enumeration; both callers here enumerate it fully.
		/// </summary>
		private IEnumerable<StandardNetworkConstructionBarMenuEntryViewModel> GetConnectivityNetworkGroups()
		{
			List<ConnectivityNetworkUiConfig> networks = GameData.instance.GetAssets<ConnectivityNetworkUiConfig>();

			networks.Sort((x, y) => x.uiOrder.CompareTo(y.uiOrder));

			foreach (ConnectivityNetworkUiConfig network in networks)
			{
				foreach (ConnectivityNetworkUiConfig.TierConfig tier in network.tiers)
				{
					yield return new StandardNetworkConstructionBarMenuEntryViewModel(network, tier);
				}

				if (network.oneWay.enabled)
				{
					OneWayConstructionBarMenuEntryViewModel entry = new OneWayConstructionBarMenuEntryViewModel(network);
					yield return entry;
				}
			}

			ListPool<ConnectivityNetworkUiConfig>.Return(networks);
		}

		private bool OverpassesAndTunnelsCommandsEnabled(ConstructionBarCommand command)
		{
			return PlayerBuiltHq(command);
		}

		private void OpenTerraformingMenu(ConstructionBarCommand command)
		{
			if (!ToggleMenu(command))
				return;

			ConstructionBarMenuEntryGroup group = constructionBar.menu.AddGroup(terraformingMenuName);

			List<TerraformingAction> actions = GameData.instance.GetAssets<TerraformingAction>();

			actions.Sort((x, y) => x.uiOrder.CompareTo(y.uiOrder));

			foreach (TerraformingAction action in actions)
			{
				// Actions marked for scenario editing only are left out during normal play.
				if (action.scenarioEditingOnly && !ManagerBehaviour<ScenarioManager>.instance.isEditing)
					continue;

				group.AddEntry(new TerraformingActionConstructionBarMenuEntryViewModel(action));
			}

			ListPool<TerraformingAction>.Return(actions);
		}

		public void ShowHelp()
		{
			// Shows nothing when no menu command is open or it has no help.
			HelpInfo help = _menuCommand?.help;
			if (help)
				ManagerBehaviour<HelpManager>.instance.Show(help);
		}

		///<summary>
		///	Toggles the global construction menu by a command
		///</summary>
		/// <param name="command">Command</param>
		/// <param name="allowToggle">Allow toggling open and close</param>
		private bool ToggleMenu(ConstructionBarCommand command, bool allowToggle = true)
		{
			// With allowToggle false an open menu is left alone and nothing is rebuilt. Returns
			// true only when the menu was freshly opened for this command and the caller should
			// fill it.
			if (!allowToggle && constructionBar.menu.isOpen)
				return false;

			// Captured before Close() so the comparison uses the command that opened the current
			// menu. The same command again means toggle off.
			bool toggleOff = (_menuCommand == command);

			constructionBar.menu.Close();

			if (toggleOff)
			{
				if (menuCloseAudioEvent)
					SoundManager.instance.PlayOneShot(menuCloseAudioEvent, null, GameOptions.soundUiVolume);

				_menuCommand = null;
				return false;
			}
			else
			{
				// Set before Open() so IsMenuCommandActive already reports this command while the
				// menu opens.
				_menuCommand = command;

				constructionBar.menu.Open();

				if (menuOpenAudioEvent)
					SoundManager.instance.PlayOneShot(menuOpenAudioEvent, null, GameOptions.soundUiVolume);

				return true;
			}
		}

		private void OnBuildModeEnabled(EditMode editMode)
		{
			// Placing the HQ keeps the administrative menu open; placing any other building closes
			// it.
			BuildBuildingMode buildBuildingMode = editMode as BuildBuildingMode;
			if (buildBuildingMode && buildBuildingMode.currentPrefab != hqBuilding)
				CloseCurrentBar();
		}

		/// <summary>
		/// Subscribed to connectivity network building and terraforming, so entering either closes
		/// the menu.
		/// </summary>
		private void OnEditModeEnabled(EditMode editMode)
		{
			CloseCurrentBar();
		}

		private bool OnEscape()
		{
			// Escape is consumed only when a menu is open; otherwise it is passed on to other
			// handlers.
			if (constructionBar.menu.isOpen)
			{
				CloseCurrentBar();
				return true;
			}

			return false;
		}

		public void CloseCurrentBar()
		{
			// Closing also hides the blueprints panel, which is toggled separately from the menu.
			BlueprintsPanel.instance.Hide();
			constructionBar.menu.Close();
		}

		public void OnLateWorldBecameReady(bool isLoadedFromSavegame)
		{
			// Don't do anything when loading
			if (isLoadedFromSavegame)
				return;

			// If you already built your HQ, don't open the menu
			if (Player.localPlayer.hqBuilt)
				return;

			// If we are in the scenario editor the command is different
			if (ManagerBehaviour<ScenarioManager>.instance.isEditing)
			{
				scenarioEditorOpenMenuCommand.Execute(false);
				return;
			}

			// Open the administrative menu so the player can start building their HQ
			openAdministrativeMenuCommand.Execute();
		}
		
		private string _blueprintsMenuName = "Blueprints";
		
		private void ToggleBlueprintsMenu(ConstructionBarCommand command)
		{
			// The panel is given this component when it is toggled.
			BlueprintsPanel.instance.Toggle(this);
		}
	}
}
