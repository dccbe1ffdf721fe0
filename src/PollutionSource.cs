using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A building that pollutes the tiles within range tiles while it works; its own tile gets
	/// amount a day (see PollutionManager). The query tool shows the pollution where it stands.
	/// </summary>
	public class PollutionSource : BuildingBehaviour, IQueryInfoProvider
	{
		public float amount;

		public int range = 3;

		private void Start()
		{
			ManagerBehaviour<PollutionManager>.instance.AddSource(this);
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<PollutionManager>.instance)
			{
				ManagerBehaviour<PollutionManager>.instance.RemoveSource(this);
			}
		}

		public void CollectParameters(List<IQueryParameter> parameters)
		{
			int tile = building.tile;
			parameters.Add(new QueryParameter { name = "Pollution", valueGetter = context => ManagerBehaviour<PollutionManager>.instance.GetPollution(tile).ToString("0.00") });
		}
	}
}
