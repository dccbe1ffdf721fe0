/*
 * Static table mapping each construction bar command to its execute, enabled, active and visible
 * callbacks, wrapped in a ConstructionBarCommandLogic. Registering a command again replaces its
 * previous logic and raises commandRegistered each time. Queries on a command that was never
 * registered all return false.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Registry of the logic behind each construction bar command. A command nobody registered
	/// does nothing and is disabled, inactive and hidden.
	/// </summary>
	public static class ConstructionBar
	{
		public delegate void ExecuteCommandDelegate(ConstructionBarCommand command, bool fromHotkey);

		public delegate bool CommandIsEnanbled(ConstructionBarCommand command);

		public delegate bool CommandIsActiveDelegate(ConstructionBarCommand command);

		public delegate bool CommandIsVisibleDelegate(ConstructionBarCommand command);

		private static readonly Dictionary<ConstructionBarCommand, IConstructionBarCommandLogic> _logics = new Dictionary<ConstructionBarCommand, IConstructionBarCommandLogic>();

		public static event Action<ConstructionBarCommand> commandRegistered;

		public static void RegisterCommand(ConstructionBarCommand command, ExecuteCommandDelegate execute, CommandIsEnanbled isEnabled, CommandIsActiveDelegate isActive, CommandIsVisibleDelegate isVisible = null)
		{
			// Listeners are told only after the table holds the new logic, so they can query it
			// straight away.
			_logics[command] = new ConstructionBarCommandLogic(execute, isEnabled, isActive, isVisible);
			commandRegistered?.Invoke(command);
		}

		/// <summary>
		/// Runs the command's logic and then tells listeners through a ConstructionBarCommandExecuteEvent;
		/// a disabled command does nothing.
		/// </summary>
		public static void Execute(ConstructionBarCommand command, bool fromHotkey)
		{
			IConstructionBarCommandLogic logic;
			// The enabled test runs at every execute, so a hotkey cannot run a disabled command.
			if (!_logics.TryGetValue(command, out logic) || !logic.IsEnabled(command))
			{
				return;
			}
			logic.Execute(command, fromHotkey);
			// Without an event dispatcher the command still runs; only the notification is
			// skipped.
			if (EventDispatcher.instance != null)
			{
				EventDispatcher.instance.DispatchEvent(new ConstructionBarCommandExecuteEvent(command));
			}
		}

		public static bool IsEnabled(ConstructionBarCommand command)
		{
			IConstructionBarCommandLogic logic;
			return _logics.TryGetValue(command, out logic) && logic.IsEnabled(command);
		}

		public static bool IsActive(ConstructionBarCommand command)
		{
			IConstructionBarCommandLogic logic;
			return _logics.TryGetValue(command, out logic) && logic.IsActive(command);
		}

		public static bool IsVisible(ConstructionBarCommand command)
		{
			IConstructionBarCommandLogic logic;
			return _logics.TryGetValue(command, out logic) && logic.IsVisible(command);
		}
	}
}
