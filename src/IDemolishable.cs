using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Something on the map that can be demolished, giving back (or charging) refundAmount.
	/// </summary>
	public interface IDemolishable
	{
		GameObject visualization { get; }

		bool requiresPopup { get; }

		double refundAmount { get; }

		string demolishSound { get; }

		Transform transform { get; }

		IDemolishableRenderer demolishableRenderer { get; }

		void OnDemolish(IActor demolisher);

		void DestroyDemolishable();
	}
}
