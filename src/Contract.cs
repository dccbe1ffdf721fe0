namespace BelnoTor
{
	/// <summary>
	/// An order from an issuer for an amount of one product, delivered to a contracts target. It is
	/// completed once the amount is delivered; a deprecated contract is dropped by its holder.
	/// </summary>
	[SavegameSpecialSerialized]
	public abstract class Contract
	{
		public IActor issuer
		{
			get
			{
				return _issuer;
			}
		}

		public int amount
		{
			get
			{
				return _amount;
			}
		}

		public ContractsTarget target
		{
			get
			{
				return _target;
			}
		}

		public ProductDefinition product
		{
			get
			{
				return _product;
			}
		}

		public int delivered
		{
			get
			{
				return _delivered;
			}
		}

		public bool deprecated
		{
			get
			{
				return _deprecated;
			}
		}

		public virtual bool completed => _delivered >= _amount;

		/// <summary>
		/// Still open: neither deprecated nor completed.
		/// </summary>
		public bool active => !_deprecated && !completed;

		[SavegameSerialized]
		protected IActor _issuer;
		[SavegameSerialized]
		protected int _amount;
		[SavegameSerialized]
		protected ContractsTarget _target;
		[SavegameSerialized(isGameDataEntity = true)]
		protected ProductDefinition _product;
		[SavegameSerialized]
		protected int _delivered;
		[SavegameSerialized]
		protected bool _deprecated;

		protected Contract() { }

		protected Contract(IActor issuer, int amount, ContractsTarget target, ProductDefinition product)
		{
			_issuer = issuer;
			_amount = amount;
			_target = target;
			_product = product;
		}

		/// <summary>
		/// Counts delivered products, never beyond the ordered amount.
		/// </summary>
		public void Deliver(int count)
		{
			_delivered = UnityEngine.Mathf.Min(_amount, _delivered + count);
		}

		public virtual void Deprecate()
		{
			_deprecated = true;
		}

		/// <summary>
		/// Ends the contract for whoever holds it.
		/// </summary>
		public virtual void ClearContract()
		{
			Deprecate();
		}
	}
}
