/*
 * Base for players that keeps the serialized headquarters building. Assigning a different non-null
 * building to hq raises onHqBuilt with its Headquarters component; clearing hq or assigning the
 * same building raises nothing.
 */
using System;

namespace BelnoTor
{
	public abstract class Player : Actor, IPlayer
	{
		[SavegameSerialized]
		protected Building _hq;
		public static HumanPlayer localPlayer { get; protected set; }
		public static bool localPlayerExists => !System.Object.Equals(localPlayer, null);

		public Building hq
		{
			get => _hq;
			set
			{
				if (!System.Object.Equals(_hq, value))
				{
					_hq = value;

					if(!System.Object.Equals(_hq, null))
						onHqBuilt?.Invoke(_hq.GetComponent<Headquarters>());
				}
			}
		}

		public bool hqBuilt => !object.Equals(hq, null);

		public event Action<Headquarters> onHqBuilt;
	}
}
