namespace BelnoTor
{
	/// <summary>
	/// One payment from a sender to a receiver, dated the day it was made.
	/// </summary>
	[SavegameSpecialSerialized]
	public class MoneyBill
	{
		[SavegameSerialized] public IMoneyAgent receiver;
		[SavegameSerialized] public IMoneyAgent sender;
		[SavegameSerialized] public double amount;
		[SavegameSerialized(isGameDataEntity = true)] public MoneyBillCategory category;
		[SavegameSerialized] public GameDate date;

		public static MoneyBill Create(IMoneyAgent receiver, IMoneyAgent sender, double amount, MoneyBillCategory category)
		{
			return new MoneyBill
			{
				receiver = receiver,
				sender = sender,
				amount = amount,
				category = category,
				date = ManagerBehaviour<TimeManager>.instance.today
			};
		}

		public MoneyBill Clone()
		{
			return (MoneyBill) MemberwiseClone();
		}
	}
}
