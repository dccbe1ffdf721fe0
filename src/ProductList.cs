using System;
using System.Collections;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Products with amounts, e.g. the ingredients or results of a recipe.
	/// </summary>
	[Serializable]
	public class ProductList : IEnumerable<Product>
	{
		public List<Product> entries = new List<Product>();

		public ProductList()
		{
		}

		public ProductList(IEnumerable<Product> products)
		{
			this.entries.AddRange(products);
		}

		/// <summary>
		/// The amount of the product over all entries.
		/// </summary>
		public int Count(ProductDefinition product)
		{
			int amount = 0;
			foreach (Product entry in this.entries)
			{
				if (entry.definition == product)
				{
					amount += entry.amount;
				}
			}
			return amount;
		}

		public IEnumerator<Product> GetEnumerator()
		{
			return this.entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
