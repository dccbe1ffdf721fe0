using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// An entry of the construction bar's pop-up menu.
	/// </summary>
	public interface IConstructionBarMenuEntry
	{
		Sprite image { get; }

		Sprite lockedImage { get; }

		bool desaturateLockedImage { get; }

		string name { get; }

		string description { get; }

		string cost { get; }

		bool isActive { get; }

		bool isLocked { get; }

		void Invoke();
	}
}
