using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Menu entry for one tier of a network: shows the tier's name and tile image and the cost of
	/// a tile, and starts the entry's build mode when invoked.
	/// </summary>
	public abstract class ConnectivityNetworkConstructionBarMenuEntryViewModel : ConstructionBarMenuEntryViewModel
	{
		public ConnectivityNetworkUiConfig network { get; }

		public ConnectivityNetworkUiConfig.TierConfig tier { get; }

		public override string name => tier.displayName;

		public override Sprite image => tier.uiTileImage;

		public override string cost => Currency.ToString(GetCost(), CurrencyFormat.AUTO);

		protected ConnectivityNetworkConstructionBarMenuEntryViewModel(ConnectivityNetworkUiConfig network, ConnectivityNetworkUiConfig.TierConfig tier)
		{
			this.network = network;
			this.tier = tier;
		}

		public override void Invoke()
		{
			// Locked entries do nothing; any running edit mode stops first.
			if (isLocked)
			{
				return;
			}
			EditMode.StopEditModes();
			StartBuildMode();
		}

		protected abstract int GetCost();

		protected abstract void StartBuildMode();
	}
}
