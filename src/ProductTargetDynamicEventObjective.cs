/*
 * Provides the shared base for objectives that ask for amounts of products. Each target pairs an
 * amount and a label with a product filter. Subclasses compute how much of a product is still
 * needed, using FilterProduct to find the first target that accepts it. Description fills a
 * template with one line per target.
 */
using System;
using System.Text;
using UnityEngine;

namespace BelnoTor {

[Serializable]
public class ObjectiveProductTarget {
	public string targetName;
	public int amount;
	public WorldEventProductFilter productFilter;
}

public abstract class ProductTargetDynamicEventObjective : DynamicEventObjective {
	protected const string PRODUCTS_FORMAT_PARAM = "%p";

	[TextArea]
	public string descriptionText;
	public ObjectiveProductTarget[] productTargets;

	public abstract int NeededProduct(DynamicWorldEvent dynamicWorldEvent, ProductDefinition definition);

	public override string Description(DynamicWorldEvent dynamicEvent) {
		return descriptionText.Replace(PRODUCTS_FORMAT_PARAM, GenerateProductList());
	}

	/// <summary>
	/// Reused across calls rather than allocated each time; GenerateProductList clears it before
	/// appending.
	/// </summary>
	private StringBuilder _builder = new StringBuilder();

	public bool FilterProduct(ProductDefinition definition, out ObjectiveProductTarget productTarget) {
		// Targets are tried in array order and the first match wins, so a product accepted by two
		// targets counts only toward the earlier one.
		foreach (var target in productTargets) {
			if (target.productFilter.FilterProduct(definition)) {
				productTarget = target;
				return true;
			}
		}

		productTarget = null;
		return false;
	}

	protected string GenerateProductList() {
		_builder.Clear();

		foreach (var productTarget in productTargets) {
			// Each target becomes a line such as "5 Bread" followed by a newline, including after
			// the last target.
			_builder.AppendFormat("{0} {1}\n", productTarget.amount, productTarget.targetName);
		}

		return _builder.ToString();
	}
}

}
