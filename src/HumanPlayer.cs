/*
 * Sets up the local human player. Create finds the scene's HumanPlayer object, gives it an id and
 * registers it with ActorManager; OnWorldBecameReady creates it for a new game if none exists,
 * then applies the name and color chosen in GameOptions.
 */
using System.Linq;

namespace BelnoTor
{
	[SavegameEntityObject]
	public class HumanPlayer : Player
	{
		private LazyComponentRef<HqRelocation> _hqRelocation;

		public HqRelocation hqRelocation => _hqRelocation.Get(this);

		[SavegameEntityConstructor]
		public static HumanPlayer Create(int id = -1)
		{
			// A negative id, such as the default -1, asks for a fresh unique id; an id of 0 or
			// more is kept.
			id = id >= 0 ? id : ActorManager.instance.GetUniqueActorId();

			localPlayer = FindObjectOfType<HumanPlayer>();
			localPlayer.id = id;
			localPlayer._constructorParameters = new object[] {id};

			ActorManager.instance.RegisterActor(localPlayer);
			return localPlayer;
		}

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);

			if (!isLoadedFromSavegame && System.Object.Equals(localPlayer, null))
				Create();

			localPlayer.actorName = GameOptions.playerName;

			PlayerColors playerColors = GameData.instance.GetAssetsRO(typeof(PlayerColors))
				.Cast<PlayerColors>()
				.FirstOrDefault();

			// The color is applied only if a PlayerColors asset exists, and only the first one
			// found is used.
			if (playerColors)
				localPlayer.color = playerColors.colors[GameOptions.playerColorIndex];
		}
	}
}
