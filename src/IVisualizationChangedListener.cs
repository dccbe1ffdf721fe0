/*
 * Declares a callback receiving the GameObject of a changed visualization.
 */
using UnityEngine;

namespace BelnoTor
{
	public interface IVisualizationChangedListener
	{
		void OnVisualizationChanged(GameObject visualization);
	}
}
