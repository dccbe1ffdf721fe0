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

		public int Count
		{
			get
			{
				return this.entries.Count;
			}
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
