using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Waypoints of an object that vehicles of a connectivity network pass through when they enter
	/// or leave it on one side: one set per network and direction, in the object's local space.
	/// </summary>
	public class ConnectivityWaypointSet : MonoBehaviour
	{
		[Serializable]
		public class WaypointSet
		{
			public string network;
			public Direction direction;
			public Vector3[] points = new Vector3[0];
		}

		public WaypointSet[] pointSets = new WaypointSet[0];
	}
}
