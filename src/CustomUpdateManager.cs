using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Calls CustomUpdate of every registered object once a frame. Objects destroyed since are
	/// dropped; disabled components are skipped until enabled again.
	/// </summary>
	public class CustomUpdateManager : ManagerBehaviour<CustomUpdateManager>
	{
		private readonly List<ICustomUpdateble> _updateables = new List<ICustomUpdateble>();

		public void Register(ICustomUpdateble updateable)
		{
			if (!_updateables.Contains(updateable))
			{
				_updateables.Add(updateable);
			}
		}

		private void Update()
		{
			for (int i = _updateables.Count - 1; i >= 0; i--)
			{
				ICustomUpdateble updateable = _updateables[i];
				if (Utils.IsNull(updateable))
				{
					_updateables.RemoveAt(i);
					continue;
				}
				UnityEngine.Behaviour behaviour = updateable as UnityEngine.Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				updateable.CustomUpdate();
			}
		}
	}
}
