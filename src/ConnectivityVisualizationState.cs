using System;

namespace BelnoTor
{
	/// <summary>
	/// What is drawn on a network tile: the main state (from the connectivity and module bits),
	/// the additional state, and whether the main part is drawn at all.
	/// </summary>
	[Serializable]
	public struct ConnectivityVisualizationState : IEquatable<ConnectivityVisualizationState>
	{
		public ulong mainState;

		public ulong additionalState;

		public bool drawMain;

		public ConnectivityVisualizationState(ulong mainState, ulong additionalState, bool drawMain)
		{
			this.mainState = mainState;
			this.additionalState = additionalState;
			this.drawMain = drawMain;
		}

		public bool Equals(ConnectivityVisualizationState other)
		{
			return this.mainState == other.mainState && this.additionalState == other.additionalState && this.drawMain == other.drawMain;
		}

		public override bool Equals(object obj)
		{
			return obj is ConnectivityVisualizationState && this.Equals((ConnectivityVisualizationState)obj);
		}

		public override int GetHashCode()
		{
			int hash = this.mainState.GetHashCode();
			hash = hash * 397 ^ this.additionalState.GetHashCode();
			return hash * 397 ^ (this.drawMain ? 1 : 0);
		}
	}
}
