using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A component that owns the visible instance of its building.
	/// </summary>
	public interface IVisuals
	{
		GameObject visualizationInstance { get; }
	}
}
