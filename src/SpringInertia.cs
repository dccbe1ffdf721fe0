using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tilts the object as it moves, on a damped spring, so a carried building sways.
	/// </summary>
	public class SpringInertia : MonoBehaviour
	{
		public Vector3 stiffness;

		public Vector3 damping;

		public float inertiaStrength;

		private Vector3 _lastPosition;

		private Vector3 _tilt;

		private Vector3 _tiltVelocity;

		private void Start()
		{
			this._lastPosition = base.transform.position;
		}

		private void LateUpdate()
		{
			float dt = Time.unscaledDeltaTime;
			if (dt <= 0f)
			{
				return;
			}
			Vector3 velocity = (base.transform.position - this._lastPosition) / dt;
			this._lastPosition = base.transform.position;
			// Moving forward (+z) tips the object forward about x, moving right tips it about -z.
			Vector3 target = new Vector3(velocity.z, 0f, -velocity.x) * this.inertiaStrength;
			Vector3 force = new Vector3(this.stiffness.x * (target.x - this._tilt.x) - this.damping.x * this._tiltVelocity.x, 0f, this.stiffness.z * (target.z - this._tilt.z) - this.damping.z * this._tiltVelocity.z);
			this._tiltVelocity += force * dt;
			this._tilt += this._tiltVelocity * dt;
			base.transform.rotation = Quaternion.Euler(this._tilt.x, base.transform.eulerAngles.y, this._tilt.z);
		}
	}
}
