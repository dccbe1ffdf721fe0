namespace BelnoTor
{
	/// <summary>
	/// What an AI brain knows about its player between turns.
	/// </summary>
	[SavegameSpecialSerialized]
	public abstract class AiPlayerBrainState
	{
		public AiPlayer player { get; private set; }

		public AiPlayerPersonality personality => player.personality;

		public virtual void Initialize(AiPlayer player)
		{
			this.player = player;
		}
	}
}
