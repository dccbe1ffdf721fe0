namespace BelnoTor
{
	/// <summary>
	/// A building that belongs to a ModuleOwner and leaves it when demolished.
	/// </summary>
	[SavegameEntityComponent]
	public class Module : BuildingBehaviour, IWorldReadyListener
	{
		[SavegameSerialized]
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

		/// <summary>
		/// A module loaded from a savegame joins its saved owner again.
		/// </summary>
		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			if (isLoadedFromSavegame && this.moduleOwner != null && !this.moduleOwner.modules.Contains(this))
			{
				this.moduleOwner.modules.Add(this);
			}
		}
	}
}
