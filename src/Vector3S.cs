using System;

namespace BelnoTor
{
	/// <summary>
	/// Three floats that the savegame can store, e.g. a colour passed to a savegame constructor.
	/// </summary>
	[Serializable]
	public struct Vector3S
	{
		public float x;
		public float y;
		public float z;

		public Vector3S(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
