namespace BelnoTor
{
	/// <summary>
	/// Names a building from nameFormat, where %n is the building's name and %i its number
	/// among the owner's buildings of the same prefab, unless the player gave a custom name.
	/// </summary>
	public class BuildingNameGenerator : BuildingBehaviour
	{
		public string nameFormat = "%n %i";

		[SavegameSerialized]
		public bool usingCustomName;

		public bool nameUpToDate;

		private void Update()
		{
			if (this.nameUpToDate)
			{
				return;
			}
			this.nameUpToDate = true;
			if (this.usingCustomName || base.building.buildingOwner == null)
			{
				return;
			}
			int index = base.building.buildingOwner.buildings.Filter(base.building.prefab).IndexOf(base.building) + 1;
			base.building.buildingName = this.nameFormat.Replace("%n", base.building.prefab.buildingName).Replace("%i", index.ToString());
		}
	}
}
