/*
 * Drives the construction bar's command strip and owns its menu. After the world is ready it loads
 * all command assets, sorts them by uiOrder, wraps each in a view model and shows a page starting
 * at _commandIndex. The page is rebuilt when a command registers, and on the next LateUpdate after
 * the menu opens or closes or a command executes, which also forces every data binding under this
 * object to refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.DataBindings;
using UnityEngine;

namespace BelnoTor
{
	public class ConstructionBarViewModel : MonoBehaviour, IWorldReadyListener
	{
		private readonly List<ConstructionBarCommand> _allCommands = new List<ConstructionBarCommand>();

		private readonly List<ConstructionBarCommandViewModel> _allCommandModels = new List<ConstructionBarCommandViewModel>();

		/// <summary>
		/// Position in _allCommandModels where the visible page starts.
		/// </summary>
		private int _commandIndex;

		/// <summary>
		/// Scroll limit, computed once at initialization by GetMaxCommandIndex.
		/// </summary>
		private int _maxCommandIndex;

		/// <summary>
		/// Set by events and cleared in LateUpdate, so several events in one frame cause a single
		/// refresh.
		/// </summary>
		private bool _forcedUpdateRequested;

		public List<ConstructionBarCommandViewModel> commands { get; } = new List<ConstructionBarCommandViewModel>();

		public int maxCommandCount = 8;

		public int commandBarScrollAmount = 3;

		public int maxGroupCount = 3;

		public int menuScrollAmount = 1;

		public float entryWidth = 130f;

		public bool preHqAreaVisible
		{
			get
			{
				// The pre-HQ area shows only while the local player has no HQ, the scenario is not
				// being edited and the world assistant option is off.
				if (!Player.localPlayer.hqBuilt && !ScenarioManager.instance.isEditing)
				{
					return !GameParametersManager.instance.world.assistant;
				}
				return false;
			}
		}

		public bool canScrollLeft => _commandIndex > 0;

		public bool canScrollRight => _commandIndex < _maxCommandIndex;

		public ConstructionBarMenuViewModel menu { get; private set; }

		public event Action<ConstructionBarMenuViewModel, bool> menuOpenedOrClosed;

		public void ScrollLeft()
		{
			// Scrolls by commandBarScrollAmount indices into the full list, hidden and
			// non-executable commands included.
			_commandIndex = Mathf.Max(_commandIndex - commandBarScrollAmount, 0);
			UpdateVisibleCommands();
		}

		public void ScrollRight()
		{
			_commandIndex = Mathf.Min(_commandIndex + commandBarScrollAmount, _maxCommandIndex);
			UpdateVisibleCommands();
		}

		public void ForceUiUpdate()
		{
			// Collects the bindings into a pooled list and returns it to the pool afterwards.
			List<DataBindingLeaf> list = ListPool<DataBindingLeaf>.Get();
			GetComponentsInChildren(list);
			foreach (DataBindingLeaf item in list)
			{
				item.ForceUpdate(false);
			}
			ListPool<DataBindingLeaf>.Return(list);
		}

		private void Initialize()
		{
			// This depends on GameData and the world, so it runs from OnWorldBecameReady; menu
			// stays null until then.
			menu = new ConstructionBarMenuViewModel(maxGroupCount, menuScrollAmount, entryWidth);
			menu.isOpenChanged += OnMenuIsOpenChanged;
			GameData.instance.GetAssets(_allCommands);
			_allCommands.Sort((ConstructionBarCommand x, ConstructionBarCommand y) => x.uiOrder.CompareTo(y.uiOrder));
			_allCommandModels.AddRange(_allCommands.Select((ConstructionBarCommand c) => new ConstructionBarCommandViewModel
			{
				command = c
			}));
			_maxCommandIndex = GetMaxCommandIndex();
			UpdateVisibleCommands();
			ConstructionBar.commandRegistered += OnConstructionBarCommandRegistered;
			EventDispatcher.instance.AddReceiver<ConstructionBarCommandExecuteEvent>(this, OnCommandExecuted);
		}

		private void OnDestroy()
		{
			// menu is still null if the world never became ready.
			if (menu != null)
			{
				menu.isOpenChanged -= OnMenuIsOpenChanged;
			}
			ConstructionBar.commandRegistered -= OnConstructionBarCommandRegistered;
			if (EventDispatcher.instance != null)
			{
				EventDispatcher.instance.RemoveReceiver<ConstructionBarCommandExecuteEvent>(this);
			}
		}

		private void OnMenuIsOpenChanged(ConstructionBarMenuViewModel sender, bool isOpen)
		{
			_forcedUpdateRequested = true;
			this.menuOpenedOrClosed?.Invoke(sender, isOpen);
		}

		private void OnCommandExecuted(ConstructionBarCommandExecuteEvent e)
		{
			_forcedUpdateRequested = true;
		}

		private void OnConstructionBarCommandRegistered(ConstructionBarCommand command)
		{
			UpdateVisibleCommands();
		}

		/// <summary>
		/// Walks back from the end counting executable commands and returns the index of the
		/// maxCommandCount-th one, where the last page begins. Example: 10 executable commands with
		/// maxCommandCount 8 give index 2; with fewer than 8 executable commands it returns 0 and
		/// scrolling is off.
		/// </summary>
		private int GetMaxCommandIndex()
		{
			int executableCount = 0;
			for (int i = _allCommands.Count - 1; i >= 0; i--)
			{
				if (!_allCommands[i].executable)
				{
					continue;
				}
				if (++executableCount == maxCommandCount)
				{
					return i;
				}
			}
			return 0;
		}

		private void UpdateVisibleCommands()
		{
			commands.Clear();
			int executableCount = 0;
			for (int i = _commandIndex; i < _allCommandModels.Count; i++)
			{
				// Executable commands whose IsVisible is false are skipped and not counted.
				ConstructionBarCommandViewModel commandModel = _allCommandModels[i];
				// Non-executable commands are listed and do not count toward the limit.
				if (!commandModel.executable || commandModel.command.IsVisible())
				{
					commands.Add(commandModel);
					// The page starts at _commandIndex and stops at the maxCommandCount-th
					// executable command.
					if (commandModel.executable && ++executableCount == maxCommandCount)
					{
						break;
					}
				}
			}
		}

		private void LateUpdate()
		{
			if (_forcedUpdateRequested)
			{
				// The list is rebuilt before ForceUiUpdate so the refreshed bindings read the new
				// page.
				UpdateVisibleCommands();
				ForceUiUpdate();
				_forcedUpdateRequested = false;
			}
		}

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			Initialize();
		}
	}
}
