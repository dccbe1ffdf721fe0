/*
 * Formats amounts with a symbol placed before or after the number, using en-US number rules so
 * separators don't follow the machine's culture. SHORT scales to M or k with up to two decimals.
 * NUMBER prints a grouped whole number. FormatText replaces each {currency:N} token with N
 * formatted. It does this through a cached regex evaluator, which reads the format from a static
 * field set just before Replace.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/Default Currency Formatter")]
	public class DefaultCurrencyFormatter : CurrencyFormatter
	{
		private static readonly CultureInfo _formatCulture = new CultureInfo("en-US");
		
		// Regex solution
		private static Regex _currencyRegex = new Regex(@"\{currency:([0-9]+)\}", RegexOptions.Compiled);
		private static MatchEvaluator _formatTextRegexEvaluator;
		private static CurrencyFormat _regexEvaluatorFormat;

		[Serializable]
		public enum FormatType
		{
			Prefix,
			Suffix
		}

		public string currencySymbol = "$";
		[SerializeField] private FormatType _formatType = FormatType.Prefix;
		
		public override string Format(float amount, CurrencyFormat format = CurrencyFormat.AUTO)
		{
			// We also want to change the sign when true prefixes are used
			// That's why we can't solely rely on IFormatProvider
			if (format == CurrencyFormat.AUTO)
				format = GameOptions.currencyFormat;
			
			// Exactly one of these two strings holds the symbol and the other is empty, so the
			// same format strings serve both placements.
			var currencyA = _formatType == FormatType.Prefix ? currencySymbol : "";
			var currencyB = _formatType == FormatType.Suffix ? currencySymbol : "";

			switch (format)
			{
				case CurrencyFormat.SHORT:
					{
						string formatString;
						float formatAmount;
						
						var rawAmount = Mathf.Abs(amount);
						var sign = Mathf.Sign(amount);

						var millions = rawAmount * 0.000001f;
						// Approximately lets a scaled value within float tolerance of 1 count as a
						// million. For example, 2,500,000 gives millions 2.5 and prints $2.5M with
						// Prefix, while -2,500,000 prints - $2.5M.
						if (millions > 1f || Mathf.Approximately(millions, 1f))
						{
							// Show only up to 2 decimal places if millions format
							formatString = "{0:" + currencyA + "0.##;- " + currencyA + "0.##}M" + currencyB;
							formatAmount = sign * millions;
						}
						else
						{
							var thousands = rawAmount * 0.001f;
							if (thousands > 1f || Mathf.Approximately(thousands, 1f))
							{
								// Show only up to 2 decimal places if thousands format
								formatString = "{0:" + currencyA + "0.##;- " + currencyA + "0.##}k" + currencyB;
								formatAmount = sign * thousands;
							}
							else
							{
								// Below one thousand, the long cast truncates toward zero, so
								// 999.7 prints $999 and -42.9 prints - $42.
								formatString = "{0:" + currencyA + "0" + currencyB + ";- " + currencyA + "0" + currencyB + "}";
								formatAmount = (long) amount;
							}
						}

						return string.Format(_formatCulture, formatString, formatAmount);
					}

				case CurrencyFormat.NUMBER:
					// NUMBER truncates and groups with commas, so -12345.6 prints - $12,345 with
					// Prefix and - 12,345$ with Suffix.
					return ((long) amount).ToString(currencyA + "#,##0" + currencyB + ";- " + currencyA + "#,##0" + currencyB, _formatCulture);
			}

			// Format values other than SHORT and NUMBER produce an empty string.
			return String.Empty;
		}
		
		public override string FormatText(string text, CurrencyFormat format = CurrencyFormat.AUTO)
		{
			// PERF: Allocations when text doesn't match
			if (_formatTextRegexEvaluator == null)
				_formatTextRegexEvaluator = FormatTextRegexEvaluator;
			
			// The evaluator reads this static field, so the format must be stored before Replace
			// runs.
			_regexEvaluatorFormat = format;
			return _currencyRegex.Replace(text, _formatTextRegexEvaluator);
		}

		private string FormatTextRegexEvaluator(Match match)
		{
			// The pattern only captures digits, so amounts are never negative; if parsing fails
			// the amount stays 0.
			float.TryParse(match.Groups[1].Value, out var amount);
			return Format(amount, _regexEvaluatorFormat);
		}
	}
}
