/*
 * Holds a balance for each money agent and moves money between agents. Transfer, GetBalance and
 * SetBalance first register any unknown agent at zero. Agents flagged infiniteMoney keep their
 * stored entry unchanged and always read as positive infinity. EasyMoneySend changes no balance
 * directly; it builds a bill, lets both sides handle it, and may show a floating amount when the
 * local player pays or is paid. Balances are saved keyed by the GUID of each agent's actor, and
 * MoneyTransfer is a separately saved record of one payment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[SavegameManagerObject]
	public class MoneyManager : ManagerBehaviour<MoneyManager>
	{
		/// <summary>
		/// Exposes the live dictionary behind _balances, so any edit made through it changes the
		/// saved balances.
		/// </summary>
		public Dictionary<IMoneyAgent, double> balances
		{
			get { return _balances.dictionary; }
		}

		protected override void OnDestroy()
		{
			_balances.Clear();
			_balances = null;
			base.OnDestroy();
		}

		[SavegameSpecialSerialized]
		public class Balances : SavegameDictionary<IMoneyAgent, double>
		{
			protected override void SerializeKeyValue(BinaryWriter writer, KeyValuePair<IMoneyAgent, double> kvp)
			{
				// Each entry is 16 GUID bytes for the agent's actor followed by an 8-byte double.
				writer.Write(GuidMapper.instance.GetGUIDForObject(kvp.Key.actor).ToByteArray());
				writer.Write(kvp.Value);
			}

			protected override bool DeserializeKeyValue(BinaryReader reader, out KeyValuePair<IMoneyAgent, double> kvp)
			{
				IActor actor;
				// The result of TryRead is not checked. A null actor gives a null key, and the
				// method then returns false.
				GuidMapper.instance.TryRead(reader, out actor);
				kvp = new KeyValuePair<IMoneyAgent, double>(actor?.money, reader.ReadDouble());
				return kvp.Key != null;
			}
		}

		public void RegisterAgent([NotNull] IMoneyAgent agent, double startBalance = 0)
		{
			// An existing balance is never reset, so startBalance applies only the first time an
			// agent is registered.
			if (balances.ContainsKey(agent))
			{
				return;
			}

			balances.Add(agent, startBalance);
		}

		public bool HasAgent([NotNull] IMoneyAgent agent)
		{
			return balances.ContainsKey(agent);
		}

		public void Transfer([NotNull] IMoneyAgent sender, [NotNull] IMoneyAgent reciever, double amount)
		{
			RegisterAgent(sender);
			RegisterAgent(reciever);
			// Example: an infiniteMoney sender pays 100 to a normal agent holding 50, and only the
			// receiver changes, to 150. No check keeps a balance from going below zero.
			if (!sender.infiniteMoney)
			{
				balances[sender] -= amount;
			}

			if (!reciever.infiniteMoney)
			{
				balances[reciever] += amount;
			}
		}

		public double GetBalance([NotNull] IMoneyAgent agent)
		{
			RegisterAgent(agent);
			// The check comes after registering, so an infinite agent still gets a dictionary
			// entry.
			if (agent.infiniteMoney)
			{
				return Double.PositiveInfinity;
			}

			return balances[agent];
		}

		public void SetBalance([NotNull] IMoneyAgent agent, double balance)
		{
			RegisterAgent(agent);
			if (!agent.infiniteMoney)
			{
				balances[agent] = balance;
			}
		}

		/// <summary>
		///     Transfers money and makes the receiver and sender handle the bill.
		/// </summary>
		public void EasyMoneySend([NotNull] IMoneyAgent sender, [NotNull] IMoneyAgent receiver, double amount,
		                          [NotNull] MoneyBillCategory billCategory, Vector3? popupPosition = null, float popupDelay = 0f)
		{
			MoneyBill receiverBill = MoneyBill.Create(receiver, sender, amount, billCategory);
			// Both sides get the same bill object unless both keep historical data, in which case
			// the sender gets a clone.
			MoneyBill senderBill = receiverBill;

			if (receiver.keepsHistoricalData && sender.keepsHistoricalData)
			{
				senderBill = receiverBill.Clone();
			}

			receiver.HandleBill(receiverBill);
			sender.HandleBill(senderBill);

			// Zero amounts and calls without a position show no popup. The amount is compared as a
			// float.
			if (!Mathf.Approximately((float) amount, 0) && popupPosition.HasValue)
			{
				MoneyPopup(sender, receiver, amount, popupPosition.Value, popupDelay);
			}
		}

		private void MoneyPopup(IMoneyAgent sender, IMoneyAgent receiver, double amount, Vector3 popupPosition, float popupDelay)
		{
			// Only payments involving the local player are shown, and each side is gated by its
			// own option. A payment to oneself needs both options enabled.
			bool isExpense = sender.actor == Player.localPlayer;
			bool isIncome = receiver.actor == Player.localPlayer;

			if (!isExpense && !isIncome)
			{
				return;
			}

			if (isIncome && GameOptions.showIncomePopups == GameOptions.WhenToShow.Never)
			{
				return;
			}

			if (isExpense && GameOptions.showExpensePopups == GameOptions.WhenToShow.Never)
			{
				return;
			}

			// The absolute amount is shown, and only the color tells an expense (red by default)
			// from income (green by default).
			string text = Currency.ToString(Math.Abs(amount));
			Color color = GetPopupColor(isExpense);
			TextPopupManager.instance.DisplayMessage(popupPosition, text, color, popupDelay);
		}

		private Color GetPopupColor(bool isExpense)
		{
			return isExpense ? _expenseColor : _incomeColor;
		}

		[SerializeField]
		private Color _expenseColor = Color.red;
		[SerializeField]
		private Color _incomeColor = Color.green;

		[SavegameSerialized] private Balances _balances = new Balances();

		/// <summary>
		/// FormerlySerializedAs keeps data saved under the old field name.
		/// </summary>
		[FormerlySerializedAs("treeDemolishCategory")]
		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory buildingRefundCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory productTradeCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory buildingConstructionCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory cheatCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory buildingBuyoutCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory infrastructureConstructionCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory rentCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory upkeepCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory vehicleCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory vehicleUpkeepCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory transportRouteCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory permitPurchaseCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory terraformingCategory;

		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory contracts;
	}


	/// <summary>
	/// The savegame form is written by hand: the amount, the receiver GUID, the sender GUID, then
	/// the year, month and day.
	/// </summary>
	[Serializable]
	[SavegameSpecialSerialized]
	public class MoneyTransfer : ISavegameSerializable
	{
		[SavegameSerialized]
		public double amount;
		[SavegameSerialized]
		public IMoneyAgent reciever;
		[SavegameSerialized]
		public IMoneyAgent sender;
		[SavegameSerialized]
		public GameDate date;

		public void Serialize(BinaryWriter writer)
		{
			writer.Write(amount);
			// Agents are stored as the GUIDs of their actors, because the agents themselves are
			// not written.
			writer.Write(GuidMapper.instance.GetGUIDForObject(reciever.actor).ToByteArray());
			writer.Write(GuidMapper.instance.GetGUIDForObject(sender.actor).ToByteArray());
			writer.Write(date.Year);
			writer.Write(date.Month);
			writer.Write(date.Day);
		}

		public void Deserialize(BinaryReader reader)
		{
			amount = reader.ReadDouble();

			// Fields are read in the exact order Serialize wrote them: an 8-byte amount, then two
			// 16-byte GUIDs.
			var receiverGUID = new Guid(reader.ReadBytes(16));
			var senderGUID = new Guid(reader.ReadBytes(16));

			var receiverActor = GuidMapper.instance.GetObjectByGuid<IActor>(receiverGUID);
			var senderActor = GuidMapper.instance.GetObjectByGuid<IActor>(senderGUID);

			// Each agent is resolved from the actor found by its GUID.
			reciever = receiverActor.Get<IMoneyAgent>();
			sender = senderActor.Get<IMoneyAgent>();
			date = new GameDate(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
		}
	}
}
