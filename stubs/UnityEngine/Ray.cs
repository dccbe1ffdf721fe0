// Stand-in for UnityEngine.Ray, UnityEngine.RaycastHit and UnityEngine.Plane: rays, hits and planes with real geometry.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get => m_Origin; set => m_Origin = value; }
		public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

		public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;

		public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		/// <summary>
		/// Here this is always the hit collider's transform, while Unity returns the attached
		/// Rigidbody's transform when the hit collider has one.
		/// </summary>
		public Transform transform => collider != null ? collider.transform : null;
	}

	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		/// <summary>The plane through inPoint facing inNormal.</summary>
		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Vector3 normal { get => m_Normal; set => m_Normal = value; }

		public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;

		public Vector3 ClosestPointOnPlane(Vector3 point) => point - m_Normal * GetDistanceToPoint(point);
	}
}
