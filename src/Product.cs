/*
 * A product is a definition plus an amount. Products compare and hash by definition alone, so
 * stacks of the same product are equal whatever their amounts. Instances come from Create, which
 * rejects a null definition, or from a shared pool through GetPooled and Return.
 * SerializableProduct converts to and from a save form through the definition's prefab identifier.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[Serializable]
	[SavegameSpecialSerialized]
	public class Product
	{
		#region Product Static Area
			private static ObjectPool<Product> _productPool = new ObjectPool<Product>(() => new Product());
			
			public static Product Create(ProductDefinition definition, int amount)
			{
				return new Product(definition, amount);
			}

			/// <summary>
			/// Reused pool instances have both fields overwritten, so leftover values from an
			/// earlier use do not carry over. Hand the instance back with Return when done.
			/// </summary>
			public static Product GetPooled(ProductDefinition definition, int amount)
			{
				Product product = _productPool.Get();

				product.definition = definition;
				product.amount = amount;

				return product;
			}

			public static void Return(Product product)
			{
				_productPool.Return(product);
			}
		#endregion

		[SavegameSerialized]
		[SerializeField]
		[PrefabProperty]
		[GameDataObjectProperty(typeof(ProductDefinition))]
		[CanBeNull]
		public ProductDefinition _definition;

		[SavegameSerialized]
		[FormerlySerializedAs("Amount")]
		public int amount;

		[CanBeNull]
		public ProductDefinition definition
		{
			get => _definition;
			private set => _definition = value;
		}

		[CanBeNull]
		public DataCategory category => definition.category;

		private Product(ProductDefinition definition, int amount)
		{
			if (definition == null)
			{
				throw new NullReferenceException("Product definition cannot be null!");
			}

			this.definition = definition;
			this.amount = amount;
		}

		public Product()
		{
		}

		/// <summary>
		/// For example, 5 and 10 of the same definition are equal. A subclass instance never equals
		/// a Product, because the exact type must match.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || obj.GetType() != typeof(Product))
				return false;

			Product other = (Product)obj;

			return this.definition == other.definition;
		}

		public override int GetHashCode()
		{
			return definition.GetHashCode();
		}
	}

	[Serializable]
	public class SerializableProduct
	{
		public SavegamePrefabIdentifier definitionIdentifier;
		public int amount;

		public static SerializableProduct FromProduct(Product p)
		{
			return new SerializableProduct()
			{
				amount = p.amount,
				definitionIdentifier = SavegamePrefabIdentifier.Create(p.definition)
			};
		}

		/// <summary>
		/// Goes through Create, so an identifier that resolves to a null definition throws.
		/// </summary>
		public Product ToProduct()
		{
			return Product.Create((ProductDefinition)definitionIdentifier.GetPrefab(), amount);
		}
	}
}
