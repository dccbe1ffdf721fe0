/*
 * Wraps one tile index of a connectivity network so it can be demolished like other objects. The
 * visualization is looked up from the network's reality layer on every access, so every property
 * using it follows the tile's current model. When there is no model, those properties fall back
 * instead. Highlight calls go to a StandardDemolishableRenderer that is added to that model on
 * demand.
 */
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One tile of a network, demolished for the price that its build mode asks for a new tile of
	/// its tier; its model is highlighted while selected.
	/// </summary>
	public class NetworkTileDemolishable : IDemolishable, IDemolishableRenderer
	{
		private readonly ConnectivityNetwork _network;
		private readonly int _tile;

		public NetworkTileDemolishable(ConnectivityNetwork network, int tile)
		{
			_network = network;
			_tile = tile;
		}

		public GameObject visualization => _network.realityLayer.viz.GetVisualization(_tile);

		public bool requiresPopup => true;

		public double refundAmount
		{
			get
			{
				TierModule tiers = _network.realityLayer.GetModule<TierModule>();
				// Builds a temporary tile record carrying the tile's tier, or tier 0 when the
				// layer has no TierModule, and prices it with CalculateCost(true).
				return new ConnectivityTileData(_network.networkName, 0, _tile) { tier = tiers ? tiers.GetTier(_tile) : (byte)0 }.CalculateCost(true);
			}
		}

		public string demolishSound => "DemolishNetwork";

		/// <summary>
		/// Falls back to the network's own transform when the tile currently has no model.
		/// </summary>
		public Transform transform => visualization ? visualization.transform : _network.transform;

		public IDemolishableRenderer demolishableRenderer => this;

		public void OnDemolish(IActor demolisher)
		{
			_network.realityLayer.Remove(_tile);
		}

		public void DestroyDemolishable()
		{
			// Destroying the demolishable only removes the highlight; the tile itself is removed
			// in OnDemolish.
			OnDisableHighlight();
		}

		public void OnEnableHighlight()
		{
			GetModelRenderer()?.OnEnableHighlight();
		}

		public void OnDisableHighlight()
		{
			GetModelRenderer()?.OnDisableHighlight();
		}

		public void UpdateHighlightRenderer()
		{
			GetModelRenderer()?.UpdateHighlightRenderer();
		}

		private StandardDemolishableRenderer GetModelRenderer()
		{
			return visualization ? visualization.GetOrAddComponent<StandardDemolishableRenderer>() : null;
		}
	}
}
