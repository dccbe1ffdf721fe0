using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Points a vehicle passes in order, each with the rotation it has there.
	/// </summary>
	public class WaypointPath
	{
		private readonly List<Vector3> positions = new List<Vector3>();

		private readonly List<Quaternion> rotations = new List<Quaternion>();

		public void Add(Vector3 position, Quaternion rotation)
		{
			this.positions.Add(position);
			this.rotations.Add(rotation);
		}

		/// <summary>
		/// Turns each point to face the next one; the last keeps the heading of the step before it,
		/// or faces the first point when the path is closed. Reversed points face back along the
		/// path instead, as for a vehicle driving backwards.
		/// </summary>
		public void ComputeOrientations(bool closed, bool reversed)
		{
			int n = this.positions.Count;
			for (int i = 0; i < n; i++)
			{
				Vector3 heading;
				if (i + 1 < n)
				{
					heading = this.positions[i + 1] - this.positions[i];
				}
				else if (closed && n > 1)
				{
					heading = this.positions[0] - this.positions[i];
				}
				else if (i > 0)
				{
					heading = this.positions[i] - this.positions[i - 1];
				}
				else
				{
					continue;
				}

				if (heading.sqrMagnitude < 1E-08f)
				{
					this.rotations[i] = i > 0 ? this.rotations[i - 1] : Quaternion.identity;
					continue;
				}

				this.rotations[i] = WaypointPath.LookAlong(reversed ? -heading : heading);
			}
		}

		/// <summary>
		/// Lines between the points and an arrow of each point's facing.
		/// </summary>
		public void DebugDrawGizmos()
		{
			for (int i = 0; i < this.positions.Count; i++)
			{
				if (i > 0)
				{
					Gizmos.DrawLine(this.positions[i - 1], this.positions[i]);
				}
				GizmosEx.Arrow(this.positions[i], this.rotations[i] * Vector3.forward * 0.25f, 0.1f, 20f);
			}
		}

		/// <summary>
		/// Rotation facing along heading with the top kept upwards.
		/// </summary>
		private static Quaternion LookAlong(Vector3 heading)
		{
			Vector3 dir = heading.normalized;
			float yaw = (float)System.Math.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
			float pitch = -(float)System.Math.Asin(Mathf.Clamp(dir.y, -1f, 1f)) * Mathf.Rad2Deg;
			return Quaternion.Euler(pitch, yaw, 0f);
		}
	}
}
