using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Effects of tech tree unlocks on this building: each unlock the owner has raises the
	/// module limit of a ModuleOwner by its additionalModules.
	/// </summary>
	public class TechTreeUser : BuildingBehaviour
	{
		[Serializable]
		public class UnlockEffect
		{
			public TechTreeUnlock unlock;

			public int additionalModules;
		}

		public UnlockEffect[] unlockEffects = new UnlockEffect[0];

		private ITechTreeAgent _agent;

		/// <summary>
		/// Applies what the owner has already unlocked, then follows its new unlocks.
		/// </summary>
		public void Initialize()
		{
			IActor owner = base.building.buildingOwner;
			this._agent = (owner != null) ? owner.techTree : null;
			if (this._agent == null)
			{
				return;
			}
			this.TryApplyingUnlockEffects(base.gameObject, this._agent);
			this._agent.onUnlocked += this.OnUnlocked;
		}

		public void TryApplyingUnlockEffects(GameObject target, ITechTreeAgent agent)
		{
			if (agent == null)
			{
				return;
			}
			foreach (UnlockEffect effect in this.unlockEffects)
			{
				if (agent.IsUnlocked(effect.unlock))
				{
					TechTreeUser.Apply(target, effect);
				}
			}
		}

		private void OnUnlocked(TechTreeUnlock unlock)
		{
			foreach (UnlockEffect effect in this.unlockEffects)
			{
				if (effect.unlock == unlock)
				{
					TechTreeUser.Apply(base.gameObject, effect);
				}
			}
		}

		private static void Apply(GameObject target, UnlockEffect effect)
		{
			ModuleOwner moduleOwner = target.GetComponent<ModuleOwner>();
			if (moduleOwner != null)
			{
				moduleOwner.maxModuleCount += effect.additionalModules;
			}
		}

		private void OnDestroy()
		{
			if (this._agent != null)
			{
				this._agent.onUnlocked -= this.OnUnlocked;
			}
		}
	}
}
