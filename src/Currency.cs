/*
 * Wraps a float amount and turns amounts into display strings through a CurrencyFormatter. Every
 * ToString overload ends in the float version. That version replaces AUTO with the player's
 * GameOptions.currencyFormat. When no formatter is passed, it uses the current game module's
 * formatter. FormatText uses the same formatter fallback for text that contains embedded amounts.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	public struct Currency
	{
		public readonly float amount;

		public Currency(float amount)
		{
			this.amount = amount;
		}

		public string ToString(CurrencyFormat format)
			=> ToString(this, format);

		public override string ToString()
			=> ToString(CurrencyFormat.AUTO);

		public static string ToString(Currency currency, CurrencyFormat format = CurrencyFormat.AUTO,
			CurrencyFormatter formatter = null)
			=> ToString(currency.amount, format, formatter);

		/// <summary>
		/// Narrows to float before formatting, so a double keeps only float precision.
		/// </summary>
		public static string ToString(double amount, CurrencyFormat format = CurrencyFormat.AUTO,
			CurrencyFormatter formatter = null)
			=> ToString((float)amount, format, formatter);

		public static string ToString(float amount, CurrencyFormat format = CurrencyFormat.AUTO,
			CurrencyFormatter formatter = null)
		{
			if (format == CurrencyFormat.AUTO)
				format = GameOptions.currencyFormat;
			
			GetDefaultFormatterIfNull(ref formatter);
			// When neither the caller nor the current module supplies a formatter, the plain float
			// text is returned.
			return formatter?.Format(amount, format) ?? amount.ToString();
		}

		public static string FormatText(string text, CurrencyFormat format = CurrencyFormat.AUTO,
			CurrencyFormatter formatter = null)
		{
			GetDefaultFormatterIfNull(ref formatter);
			// Unlike ToString, this passes AUTO through unresolved, so the formatter decides how
			// to handle it.
			return formatter?.FormatText(text, format) ?? text;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void GetDefaultFormatterIfNull(ref CurrencyFormatter formatter)
		{
			if (formatter == null)
			{
				formatter = GameModuleRepository.instance.currentModule.currencyFormatter;
			}
		}
	}
}
