using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The state's trading building, which trades in every product of the game; it registers itself
	/// with the state.
	/// </summary>
	public class StateTradingHandler : MonoBehaviour, IProductSeller
	{
		[GameDataObjectProperty(typeof(ProductDefinition))]
		public List<ProductDefinition> soldProducts = new List<ProductDefinition>();

		public event Action<ProductDefinition, int, float> onProductSoldToState;

		public Building building => GetComponentInParent<Building>();

		public void InitializeSoldProducts()
		{
			soldProducts.Clear();
			GameData.instance.GetAssets(soldProducts);
		}

		private void Start()
		{
			State.instance.RegisterStateTradingHandler(this);
		}
	}
}
