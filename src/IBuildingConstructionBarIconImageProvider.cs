/*
 * Declares one method returning a Sprite for a construction bar icon.
 */
using UnityEngine;

namespace BelnoTor
{
	public interface IBuildingConstructionBarIconImageProvider
	{
		Sprite GetIcon();
	}
}
