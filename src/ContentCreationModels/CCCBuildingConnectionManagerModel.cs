/*
 * Content-creation model that holds a building's connections as plain data and, on load, writes
 * them onto the BuildingConnectionManager as new BelnoTor.Connection objects.
 */
using System.Linq;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// Sets the network connections of a building.
	/// </summary>
	[ContentCreationComponentModel(componentType = typeof(BuildingConnectionManager))]
	public class CCCBuildingConnectionManagerModel : ContentCreationComponentModel<BuildingConnectionManager>
	{
		/// <summary>
		/// A connection as content gives it; see BelnoTor.Connection.
		/// </summary>
		public class Connection
		{
			public string network;
			public int x;
			public int y;
			public Direction direction;
			public int tier;
			public bool invisible;
			public bool preventDemolish;

			/// <summary>
			/// Copies every field into a new object, so each load gives the component its own
			/// instances.
			/// </summary>
			public BelnoTor.Connection Get()
			{
				return new BelnoTor.Connection
				{
					network = network,
					x = x,
					y = y,
					direction = direction,
					tier = tier,
					invisible = invisible,
					preventDemolish = preventDemolish
				};
			}
		}

		/// <summary>
		/// Empty by default, so a model without data gives the component an empty connection array.
		/// </summary>
		public Connection[] connections = new Connection[0];

		protected override void _LoadData(BuildingConnectionManager component)
		{
			component.connections = connections.Select(x => x.Get()).ToArray();
		}
	}
}
