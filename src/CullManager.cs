using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tells whether effects are close enough to the main camera to be shown. Without a camera
	/// nothing is culled.
	/// </summary>
	public class CullManager : ManagerBehaviour<CullManager>
	{
		/// <summary>
		/// Cull objects farther than this from the camera are hidden.
		/// </summary>
		public float cullDistance = 150f;

		public bool IsVisible(CullGroupDefinition group)
		{
			Camera camera = Camera.main;
			return group == null || camera == null || camera.transform.position.y <= group.maxCameraHeight;
		}

		public bool IsVisible(ICullObject cullObject)
		{
			Component component = cullObject as Component;
			Camera camera = Camera.main;
			return component == null || camera == null || Vector3.Distance(camera.transform.position, component.transform.position) <= cullDistance;
		}
	}
}
