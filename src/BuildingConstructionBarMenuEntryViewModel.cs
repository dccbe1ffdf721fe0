using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A construction-bar entry that places a building. While the building is locked the entry
	/// shows the teaser icon.
	/// </summary>
	public class BuildingConstructionBarMenuEntryViewModel : ConstructionBarMenuEntryViewModel
	{
		/// <summary>
		/// Raised with the building when one placed from an entry has been built.
		/// </summary>
		public static event Action<Building> built;

		private readonly Sprite _teaserIcon;

		public Building building { get; }

		public override Sprite image => building.constructionBarIcon;

		public override Sprite lockedImage => _teaserIcon != null ? _teaserIcon : image;

		public override string name => building.constructionBarLabel;

		public override string description => building.description;

		public override string cost => Currency.ToString(building.GetLocalPlayerCost(), CurrencyFormat.AUTO);

		public override bool isActive => BuildBuildingMode.instance.enabled && BuildBuildingMode.instance.currentPrefab == building;

		public override bool isLocked => Player.localPlayer != null && !Player.localPlayer.techTree.IsBuildingUnlocked(building);

		public BuildingConstructionBarMenuEntryViewModel(Building building, Sprite teaserIcon)
		{
			this.building = building;
			_teaserIcon = teaserIcon;
		}

		public override void Invoke()
		{
			// Any running edit mode stops before the new one starts.
			EditMode.StopEditModes();
			BuildBuildingMode.instance.PrepareAndStart(building, Player.localPlayer, OnBuilt);
		}

		private static void OnBuilt(Building building)
		{
			built?.Invoke(building);
		}
	}
}
