/*
 * Adapts four delegates into IConstructionBarCommandLogic, so a command's execute, enabled, active
 * and visible checks can be supplied as plain functions. Each method forwards the command to its
 * delegate. Visibility is the only optional delegate and defaults to visible when none is given.
 */
using static BelnoTor.ConstructionBar;

namespace BelnoTor
{
	public class ConstructionBarCommandLogic : IConstructionBarCommandLogic
	{
		private readonly ExecuteCommandDelegate _executeDelegate;

		private readonly CommandIsEnanbled _isEnabledDelegate;

		private readonly CommandIsActiveDelegate _isActiveDelegate;

		private readonly CommandIsVisibleDelegate _isVisibleDelegate;

		/// <summary>
		/// The execute, enabled and active delegates are invoked without null checks, so callers
		/// must supply all three; only isVisibleDelegate may be left null.
		/// </summary>
		public ConstructionBarCommandLogic(ExecuteCommandDelegate executeDelegate, CommandIsEnanbled isEnabledDelegate, CommandIsActiveDelegate isActiveDelegate, CommandIsVisibleDelegate isVisibleDelegate = null)
		{
			_executeDelegate = executeDelegate;
			_isEnabledDelegate = isEnabledDelegate;
			_isActiveDelegate = isActiveDelegate;
			_isVisibleDelegate = isVisibleDelegate;
		}

		public void Execute(ConstructionBarCommand command, bool fromHotkey)
		{
			_executeDelegate(command, fromHotkey);
		}

		public bool IsEnabled(ConstructionBarCommand command)
		{
			return _isEnabledDelegate(command);
		}

		public bool IsActive(ConstructionBarCommand command)
		{
			return _isActiveDelegate(command);
		}

		public bool IsVisible(ConstructionBarCommand command)
		{
			if (_isVisibleDelegate == null)
			{
				return true;
			}

			return _isVisibleDelegate(command);
		}
	}
}
