using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Moves the game camera, e.g. to look at a building.
	/// </summary>
	public class CameraManager : ManagerBehaviour<CameraManager>
	{
		/// <summary>
		/// The way the camera is controlled at the moment.
		/// </summary>
		public class CameraMode
		{
			public Vector2 lastShake { get; private set; }

			public float lastShakeTime { get; private set; }

			public void Shake(Vector2 direction)
			{
				this.lastShake = direction;
				this.lastShakeTime = Time.unscaledTime;
			}
		}

		public Camera targetCamera;

		public CameraMode activeMode { get; private set; } = new CameraMode();

		public void SetMode(CameraMode mode)
		{
			this.activeMode = mode;
		}

		private Vector3 _moveFrom;

		private Vector3 _moveTo;

		private float _moveTime;

		private float _moveDuration;

		/// <summary>
		/// World units a second that the movement keys move the camera, and per scroll step that the
		/// wheel zooms it.
		/// </summary>
		public float moveSpeed = 20f;

		public float zoomSpeed = 2f;

		/// <summary>
		/// Moves the camera so it faces the target from where it stands now; animated moves take
		/// duration seconds, other kinds are instant.
		/// </summary>
		public void LookAt(Component target, LookAtMovementType movementType, float duration = 1f)
		{
			this.LookAt(target.transform.position, movementType, duration);
		}

		public void LookAt(int tile, LookAtMovementType movementType, float duration = 1f)
		{
			this.LookAt(Tile.GetPosition(tile), movementType, duration);
		}

		public void LookAt(Vector3 position, LookAtMovementType movementType, float duration = 1f)
		{
			Vector3 offset = base.transform.position - this.GetFocus();
			this._moveFrom = base.transform.position;
			this._moveTo = position + offset;
			if (movementType == LookAtMovementType.ANIMATED || movementType == LookAtMovementType.LINEAR)
			{
				this._moveTime = 0f;
				this._moveDuration = Mathf.Max(duration, 0.0001f);
				return;
			}
			this._moveDuration = 0f;
			base.transform.position = this._moveTo;
		}

		/// <summary>
		/// The ground point the camera looks at, straight ahead on the y = 0 plane.
		/// </summary>
		private Vector3 GetFocus()
		{
			Vector3 forward = base.transform.forward;
			if (forward.y > -0.0001f)
			{
				return base.transform.position;
			}
			return base.transform.position + forward * (base.transform.position.y / -forward.y);
		}

		private void Update()
		{
			this.UpdatePlayerControls();
			if (this._moveDuration <= 0f)
			{
				return;
			}
			this._moveTime += Time.unscaledDeltaTime;
			float t = Mathf.Clamp01(this._moveTime / this._moveDuration);
			base.transform.position = Vector3.Lerp(this._moveFrom, this._moveTo, t);
			if (t >= 1f)
			{
				this._moveDuration = 0f;
			}
		}

		/// <summary>
		/// The player's controls: the horizontal and vertical axes (keyboard) move the camera over
		/// the ground, the scroll wheel (mouse) zooms it along its view; each is a game action of
		/// the local player.
		/// </summary>
		private void UpdatePlayerControls()
		{
			Vector3 move = new Vector3(Input.GetAxisRaw("Horizontal"), 0f, Input.GetAxisRaw("Vertical"));
			if (move != Vector3.zero)
			{
				base.transform.position += move * (this.moveSpeed * Time.unscaledDeltaTime);
				this.OnManipulated(CameraManipulationType.Move, true);
			}
			if (Input.mouseScrollDelta.y != 0f)
			{
				base.transform.position += base.transform.forward * (Input.mouseScrollDelta.y * this.zoomSpeed);
				this.OnManipulated(CameraManipulationType.Zoom, false);
			}
		}

		private void OnManipulated(CameraManipulationType manipulation, bool keyboard)
		{
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new GameActionPerformedEvent(new CameraManipulatedGameAction(manipulation, keyboard), Player.localPlayer));
		}
	}
}
