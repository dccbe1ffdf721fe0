using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Building component that takes part in deliveries: the end point vehicles are sent to.
	/// </summary>
	[SavegameEntityComponent]
	public class BuildingLogistics : BuildingBehaviour, ILogisticsUser
	{
		[SavegameSerialized]
		public LogisticsUserOptions options = LogisticsUserOptions.AllowWarehouseInput;

		private readonly List<ProductDefinition> _inputs = new List<ProductDefinition>();
		private readonly List<ProductDefinition> _outputs = new List<ProductDefinition>();

		/// <summary>
		/// Sets the products deliveries bring to the building and take from it.
		/// </summary>
		public void UpdateLogistics(IEnumerable<ProductDefinition> inputs, IEnumerable<ProductDefinition> outputs)
		{
			_inputs.Clear();
			_inputs.AddRange(inputs);
			_outputs.Clear();
			_outputs.AddRange(outputs);
		}

		/// <summary>
		/// The name the building shows as sender or receiver of deliveries.
		/// </summary>
		public string userName => buildingName;
	}
}
