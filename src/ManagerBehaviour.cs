using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Scene singleton: a manager registers itself as instance on Awake (through
	/// InitializeSingletonInstance, which subclasses extend with their own set-up) and leaves on
	/// OnDestroy. Until one has registered, instance looks the component up in the scene.
	/// </summary>
	public abstract class ManagerBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T _instance;

		public static T instance
		{
			get
			{
				if (_instance)
				{
					return _instance;
				}

				return FindObjectOfType<T>();
			}
		}

		protected virtual void Awake()
		{
			InitializeSingletonInstance();
		}

		protected virtual void InitializeSingletonInstance()
		{
			_instance = this as T;
		}

		protected virtual void OnDestroy()
		{
			if (ReferenceEquals(_instance, this))
			{
				_instance = null;
			}
		}
	}
}
