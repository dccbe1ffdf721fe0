/*
 * Gives components on an AI player typed access to their owning AiPlayer.
 */
using JetBrains.Annotations;

namespace BelnoTor
{
	public class AiPlayerComponent : ActorComponent
	{
		[NotNull]
		public AiPlayer player
		{
			get { return (AiPlayer) actor; }
		}
	}
}
