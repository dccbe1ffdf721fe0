using System.Collections.Generic;
using BelnoTor;

namespace UI
{
	/// <summary>
	/// Bar at the top of the screen with notices for the local player, such as an auction won.
	/// </summary>
	public class TopNotificationsBar : ManagerBehaviour<TopNotificationsBar>
	{
		private readonly List<Auction> _auctionNotifications = new List<Auction>();

		public ReadOnlyList<Auction> auctionNotifications => new ReadOnlyList<Auction>(_auctionNotifications);

		/// <summary>
		/// Nothing is shown while no bar is in the scene.
		/// </summary>
		public static void CreateAuctionNotification(Auction auction)
		{
			if (instance)
			{
				instance._auctionNotifications.Add(auction);
			}
		}
	}
}
