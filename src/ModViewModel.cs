/*
 * Presents one ModInstance to the mod manager UI: its description fields, dependency names, and
 * whether it can move. Enable changes go through ModLoader, which persists them, and then raise
 * enabledChanged so the manager can require a restart.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	public class ModViewModel
	{
		private ModDesc desc => modModel.description;

		public ModInstance modModel { get; private set; }

		public event Action<ModViewModel, bool> enabledChanged;

		public bool isFirstMod { get; set; }

		public bool isLastMod { get; set; }
		
		public string name => desc.name;
		
		public string description => desc.description;
		
		public string version => desc.versionString;
		
		public bool isCompatibleWithGameVersion => true;
		
		public bool isEnabled => modModel.isEnabled;

		public bool hasDependencies => dependencies.Count > 0;

		/// <summary>
		/// Mods with resolved dependencies can't move, because their position comes from the
		/// dependency sort rather than a saved order.
		/// </summary>
		public bool canMoveUp => !hasDependencies && !isFirstMod;
		
		public bool canMoveDown => !hasDependencies && !isLastMod;

		public List<DependencyViewModel> dependencies { get; } = new List<DependencyViewModel>();

		/// <summary>
		/// Rebuilds the dependency list so a reused view model doesn't keep the previous mod's
		/// entries.
		/// </summary>
		public void SetModel(ModInstance modModel)
		{
			this.modModel = modModel;
			
			dependencies.Clear();
			foreach (var modDependency in this.modModel.dependencies)
			{
				dependencies.Add(new DependencyViewModel(modDependency));
			}
		}
		
		public void SetEnabledState(bool enabled)
		{
			if (enabled)
				ModLoader.instance.EnableMod(modModel);
			else
				ModLoader.instance.DisableMod(modModel);

			// Raised after the change is persisted, whether or not the state actually differed.
			enabledChanged?.Invoke(this, enabled);
		}

		public void ToggleEnabledState()
		{
			SetEnabledState(!modModel.isEnabled);
		}
	}
}
