/*
 * Base for settlement components: Awake caches the Settlement found up the parent hierarchy, and
 * the actor hooks are empty for subclasses to override.
 */
using UnityEngine;

namespace BelnoTor
{
	public class SettlementBehaviour : MonoBehaviour, IActorComponent
	{
		public Settlement settlement { get; private set; }

		public SettlementConfig config => settlement.config;

		protected virtual void Awake()
		{
			settlement = GetComponentInParent<Settlement>();
		}

		public IActor actor => settlement;

		public virtual void OnActorAwake(IActor actor)
		{
		}

		public virtual void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
		}
	}
}
