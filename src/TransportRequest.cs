namespace BelnoTor
{
	/// <summary>
	/// A delivery of products over a network from one building to another.
	/// </summary>
	public class TransportRequest
	{
		/// <summary>
		/// One end of a delivery: the building and the actor that owns it.
		/// </summary>
		public struct Endpoint
		{
			public readonly Building building;

			public IActor owner => building ? building.buildingOwner : null;

			public Endpoint(Building building)
			{
				this.building = building;
			}
		}

		public readonly Endpoint source;

		public readonly Endpoint destination;

		public readonly ConnectivityNetwork network;

		public readonly ProductDefinition product;

		public readonly int productAmount;

		public TransportRequest(Building source, Building destination, ConnectivityNetwork network, ProductDefinition product, int productAmount)
		{
			this.source = new Endpoint(source);
			this.destination = new Endpoint(destination);
			this.network = network;
			this.product = product;
			this.productAmount = productAmount;
		}
	}
}
