using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A manager that survives scene loads. The first one stays; a later copy (e.g. from
	/// reloading the scene that holds it) destroys itself.
	/// </summary>
	public abstract class PersistentManagerBehaviour<T> : CachedManagerBehaviour<T> where T : MonoBehaviour
	{
		protected override void Awake()
		{
			if (_instance && !ReferenceEquals(_instance, this))
			{
				Destroy(gameObject);
				return;
			}

			base.Awake();
			DontDestroyOnLoad(gameObject);
		}
	}
}
