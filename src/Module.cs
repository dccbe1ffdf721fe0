namespace BelnoTor
{
	/// <summary>
	/// A building that belongs to a ModuleOwner and leaves it when demolished.
	/// </summary>
	public class Module : BuildingBehaviour
	{
		public ModuleOwner moduleOwner;

		private void Start()
		{
			base.building.onDemolish += this.OnDemolish;
		}

		private void OnDemolish(Building demolished, IActor demolisher, IActor owner)
		{
			if (this.moduleOwner != null)
			{
				this.moduleOwner.modules.Remove(this);
			}
		}
	}
}
