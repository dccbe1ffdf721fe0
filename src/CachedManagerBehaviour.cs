using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A manager whose scene lookup is kept once found, so later calls skip the search until the
	/// found component is destroyed.
	/// </summary>
	public abstract class CachedManagerBehaviour<T> : ManagerBehaviour<T> where T : MonoBehaviour
	{
		public new static T instance
		{
			get
			{
				if (!_instance)
				{
					_instance = FindObjectOfType<T>();
				}

				return _instance;
			}
		}
	}
}
