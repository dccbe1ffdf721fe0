/*
 * Base asset for currency formatters. Subclasses implement float formatting and token
 * substitution. The Currency and double overloads only convert their argument and forward it to
 * the float version.
 */
using UnityEngine;

namespace BelnoTor
{
	public abstract class CurrencyFormatter : ScriptableObject
	{
		public abstract string Format(float amount, CurrencyFormat format = CurrencyFormat.AUTO);
		public abstract string FormatText(string text, CurrencyFormat format = CurrencyFormat.AUTO);

		public string Format(Currency currency, CurrencyFormat format = CurrencyFormat.AUTO)
			=> Format(currency.amount, format);

		public string Format(double amount, CurrencyFormat format = CurrencyFormat.AUTO)
			=> Format((float) amount, format);
	}
}
