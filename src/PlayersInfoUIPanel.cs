/*
 * Lists every player company with live statistics. When the world is ready, the panel builds one
 * view model per player that has a statistics agent, expands the local player's entry, and removes
 * entries as actors deregister. Each view model reads counts, cash flow and holdings from the
 * agent on demand rather than caching them. While active, the panel also answers
 * sell-company-buildings requests by opening the confirmation popup.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace BelnoTor
{
	[System.Serializable]
	public class PlayerInfoViewModel
	{
		[System.Serializable]
		[LocalizedType]
		public class PlayerBuildingsCountInfo
		{
			[GameDataObjectProperty(typeof(BuildingTag), null)]
			public BuildingTag tag;

			public string name;

			public SVGImporter.SVGAsset icon;
		}

		[System.Serializable]
		public class PlayerBuildingsCount
		{
			private SVGImporter.SVGAsset _icon;

			private IStatisticsAgent _stats;

			private BuildingTag _tag;

			private string _name;

			/// <summary>
			/// Counted on each read, so the number follows the player's current buildings.
			/// </summary>
			public int count => _stats.CountBuildingsWithTag(_tag);

			public SVGImporter.SVGAsset icon => _icon;

			public string name => _name;

			public PlayerBuildingsCount(IStatisticsAgent stats, string name, SVGImporter.SVGAsset icon, BuildingTag tag)
			{
				_stats = stats;
				_icon = icon;
				_tag = tag;
				_name = name;
			}
		}

		private IActor _actor;

		private IStatisticsAgent _stats;

		private List<string> _cashflowLabels;

		private Color[] _cashflowColors;

		private CompanySharesViewModel _companySharesViewModel;

		public List<PlayerBuildingsCount> buildingsInfos = new List<PlayerBuildingsCount>();

		public int id => _actor.id;

		/// <summary>
		/// A null actor yields no headquarters; hqRegion then reads empty and hqBuilt reads false.
		/// </summary>
		private Building hq => ((IPlayer)_actor)?.hq;

		public string hqRegion => hq?.settlement.settlementName ?? "";

		public int regionCount => _stats.ownedPermits.Count;

		public string actorName => _actor.actorName;

		public string mainTechTree => _stats.mainTechTree.techTreeName;

		public List<Product> topProduction => _stats.topProduction;

		public List<Product> topSales => _stats.topSales;

		public Color color => _actor.color;

		public string cashflow
		{
			get
			{
				// Private release builds replace the label with this month's income, from day 1 to
				// GameDate.DAYS_PER_MONTH of the current month.
				if (GameVersion.Get().releaseType == GameVersion.ReleaseType.PRIVATE)
				{
					int year = ManagerBehaviour<TimeManager>.instance.today.Year;
					int month = ManagerBehaviour<TimeManager>.instance.today.Month;
					GameDate from = new GameDate(year, month, 1);
					GameDate to = new GameDate(year, month, GameDate.DAYS_PER_MONTH);
					return "(Debug) Current month income: " + Currency.ToString(_actor.money.GetIncome(from, to), CurrencyFormat.AUTO);
				}
				// The cash flow value indexes both the label list and the colour array, so each
				// needs an entry for every value it can take.
				return _cashflowLabels[(int)_stats.cashflow];
			}
		}

		public Color cashflowColor => _cashflowColors[(int)_stats.cashflow];

		public bool expandInfo { get; private set; }

		public bool hqBuilt => hq != null;

		public CompanySharesViewModel companySharesViewModel
		{
			get
			{
				if (_actor == null)
				{
					return null;
				}
				// Created on first read and reused afterwards.
				if (_companySharesViewModel == null)
				{
					_companySharesViewModel = new CompanySharesViewModel(_actor);
				}
				return _companySharesViewModel;
			}
		}

		public PlayerInfoViewModel(IStatisticsAgent agent, IActor actor, PlayerBuildingsCountInfo[] countInfos, List<string> cashflowLabels, Color[] cashflowColors)
		{
			_actor = actor;
			_stats = agent;
			_cashflowLabels = cashflowLabels;
			_cashflowColors = cashflowColors;
			foreach (PlayerBuildingsCountInfo countInfo in countInfos)
			{
				buildingsInfos.Add(new PlayerBuildingsCount(_stats, countInfo.name, countInfo.icon, countInfo.tag));
			}
		}

		public void ToggleExpandInfo()
		{
			expandInfo = !expandInfo;
		}

		public void FocusOnHQ()
		{
			if (hq != null)
			{
				ManagerBehaviour<CameraManager>.instance.LookAt(hq, LookAtMovementType.ANIMATED, 1f);
			}
		}
	}

	[LocalizedType]
	public class PlayersInfoUIPanel : MonoBehaviour, IWorldReadyListener
	{
		public PlayerInfoViewModel.PlayerBuildingsCountInfo[] buildingCountInfo;

		public List<PlayerInfoViewModel> players = new List<PlayerInfoViewModel>();

		public List<string> cashflowLabels;

		public Color[] cahsflowColors;

		public SellCompanyBuildingsConfirmation sellCompanyBuildingPopup;

		public void TogglePanel()
		{
			// Flips the panel's own active flag, which in turn runs OnEnable or OnDisable.
			base.gameObject.SetActive(!base.gameObject.activeSelf);
		}

		/// <summary>
		/// Receives sell requests only while the panel is active; OnDisable removes the receiver
		/// and hides the popup.
		/// </summary>
		private void OnEnable()
		{
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<OpenSellCompanyBuildingsRequestEvent>(this, OpenSellCompanyBuildingsPopup);
		}

		private void OnDisable()
		{
			if (ManagerBehaviour<EventDispatcher>.instance != null)
			{
				ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<OpenSellCompanyBuildingsRequestEvent>(this);
			}
			if (sellCompanyBuildingPopup)
			{
				sellCompanyBuildingPopup.gameObject.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<ActorManager>.instance != null)
			{
				ManagerBehaviour<ActorManager>.instance.actorDeregistered -= OnActorDeregistered;
			}
		}

		private void OpenSellCompanyBuildingsPopup(OpenSellCompanyBuildingsRequestEvent evt)
		{
			if (sellCompanyBuildingPopup)
			{
				sellCompanyBuildingPopup.Activate(evt.buildingsToSell);
			}
		}

		private void OnActorDeregistered(IActor actor)
		{
			// Entries are matched by actor id, so every view model with that id is dropped.
			players.RemoveAll((PlayerInfoViewModel viewModel) => viewModel.id == actor.id);
		}

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			// Clearing first rebuilds the list from scratch on each call.
			players.Clear();
			foreach (IActor actor in ManagerBehaviour<ActorManager>.instance.actors)
			{
				if (actor is IPlayer player)
				{
					IStatisticsAgent statisticsAgent = player.Get<IStatisticsAgent>();
					// A player without a statistics agent is logged and left out of the list.
					if (statisticsAgent == null)
					{
						Debug.LogError($"Player {player} has no {typeof(IStatisticsAgent)} component!");
						continue;
					}
					PlayerInfoViewModel playerInfoViewModel = new PlayerInfoViewModel(statisticsAgent, actor, buildingCountInfo, cashflowLabels, cahsflowColors);
					players.Add(playerInfoViewModel);
					// Only the local player's entry starts expanded.
					if (actor == Player.localPlayer)
					{
						playerInfoViewModel.ToggleExpandInfo();
					}
				}
			}
			ManagerBehaviour<ActorManager>.instance.actorDeregistered += OnActorDeregistered;
		}
	}
}
