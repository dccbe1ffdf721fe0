using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A group of effects shown only while the camera is no higher than maxCameraHeight.
	/// </summary>
	public class CullGroupDefinition : ScriptableObject
	{
		public float maxCameraHeight = 100f;
	}
}
