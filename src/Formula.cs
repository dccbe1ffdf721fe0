/*
 * Recursive descent evaluator for the formula text of a ScriptableObject. Each Evaluate builds a
 * fresh Parser that walks the text once and computes as it goes, with one method per precedence
 * level: sums, then products, powers and signs, down to numbers, names, calls and brackets. Names
 * are resolved by reflection on the arguments object as they are read. Any syntax error, unknown
 * name or unknown function throws a FormatException that quotes the text and the position.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Arithmetic formula read from game data, e.g. "base * (1 + tier / 2)". Names in it are the
	/// public fields and properties of the arguments object passed to Evaluate. It knows
	/// + - * / ^, brackets, and the functions min, max, abs, sqrt, floor, ceil and round.
	/// </summary>
	public class Formula : ScriptableObject
	{
		[TextArea]
		public string formula;

		public double Evaluate(object arguments)
		{
			Parser parser = new Parser(this.formula, arguments);
			double value = parser.ParseExpression();
			// Without this check, text after a complete expression would be ignored: "2 3" would
			// give 2.
			parser.ExpectEnd();
			return value;
		}

		private class Parser
		{
			private readonly string _text;

			private readonly object _arguments;

			private int _pos;

			public Parser(string text, object arguments)
			{
				// A null formula becomes empty text, which then fails with expected a number, name
				// or '('.
				this._text = text ?? string.Empty;
				this._arguments = arguments;
			}

			public void ExpectEnd()
			{
				this.SkipSpaces();
				if (this._pos < this._text.Length)
				{
					throw this.Error("unexpected '" + this._text[this._pos] + "'");
				}
			}

			public double ParseExpression()
			{
				double value = this.ParseTerm();
				while (true)
				{
					if (this.Accept('+'))
					{
						value += this.ParseTerm();
					}
					else if (this.Accept('-'))
					{
						value -= this.ParseTerm();
					}
					else
					{
						return value;
					}
				}
			}

			private double ParseTerm()
			{
				double value = this.ParsePower();
				while (true)
				{
					if (this.Accept('*'))
					{
						value *= this.ParsePower();
					}
					else if (this.Accept('/'))
					{
						// Division by zero follows double rules and gives infinity or NaN, not an
						// exception.
						value /= this.ParsePower();
					}
					else
					{
						return value;
					}
				}
			}

			private double ParsePower()
			{
				double value = this.ParseUnary();
				if (this.Accept('^'))
				{
					// Right associative: 2 ^ 3 ^ 2 is 2 ^ 9.
					return Math.Pow(value, this.ParsePower());
				}
				return value;
			}

			private double ParseUnary()
			{
				// A sign binds tighter than ^ here, so -2 ^ 2 parses as (-2) ^ 2 = 4.
				if (this.Accept('-'))
				{
					return -this.ParseUnary();
				}
				if (this.Accept('+'))
				{
					return this.ParseUnary();
				}
				return this.ParsePrimary();
			}

			private double ParsePrimary()
			{
				this.SkipSpaces();
				if (this.Accept('('))
				{
					double value = this.ParseExpression();
					this.Expect(')');
					return value;
				}
				// Digits and dots are taken together and then parsed, so "1.2.3" throws from
				// double.Parse and "1e3" is not read as one number.
				if (this._pos < this._text.Length && (char.IsDigit(this._text[this._pos]) || this._text[this._pos] == '.'))
				{
					int start = this._pos;
					while (this._pos < this._text.Length && (char.IsDigit(this._text[this._pos]) || this._text[this._pos] == '.'))
					{
						this._pos++;
					}
					return double.Parse(this._text.Substring(start, this._pos - start), CultureInfo.InvariantCulture);
				}
				if (this._pos < this._text.Length && (char.IsLetter(this._text[this._pos]) || this._text[this._pos] == '_'))
				{
					int start = this._pos;
					while (this._pos < this._text.Length && (char.IsLetterOrDigit(this._text[this._pos]) || this._text[this._pos] == '_'))
					{
						this._pos++;
					}
					string name = this._text.Substring(start, this._pos - start);
					// A name followed by '', with spaces allowed between them, is a function call;
					// any other name is a variable.
					if (this.Accept('('))
					{
						return this.CallFunction(name);
					}
					return this.GetVariable(name);
				}
				throw this.Error("expected a number, name or '('");
			}

			private double CallFunction(string name)
			{
				// Only one or two arguments are read, and both are evaluated before the name is
				// checked; a third argument makes Expect(')') fail.
				double a = this.ParseExpression();
				double b = 0.0;
				bool two = this.Accept(',');
				if (two)
				{
					b = this.ParseExpression();
				}
				this.Expect(')');
				switch (name)
				{
				case "min":
					// Given a single argument, min and max return it unchanged.
					return two ? Math.Min(a, b) : a;
				case "max":
					return two ? Math.Max(a, b) : a;
				case "abs":
					return Math.Abs(a);
				case "sqrt":
					return Math.Sqrt(a);
				case "floor":
					return Math.Floor(a);
				case "ceil":
					return Math.Ceiling(a);
				case "round":
					// Math.Round rounds halves to even: round(2.5) is 2 and round(3.5) is 4.
					return Math.Round(a);
				default:
					throw this.Error("unknown function '" + name + "'");
				}
			}

			private double GetVariable(string name)
			{
				if (this._arguments != null)
				{
					Type type = this._arguments.GetType();
					// Only public instance members are found. A field wins over a property of the
					// same name, and names are case-sensitive.
					FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
					if (field != null)
					{
						// A null member value converts to 0.
						return Convert.ToDouble(field.GetValue(this._arguments), CultureInfo.InvariantCulture);
					}
					PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
					if (property != null)
					{
						return Convert.ToDouble(property.GetValue(this._arguments, null), CultureInfo.InvariantCulture);
					}
				}
				throw this.Error("unknown name '" + name + "'");
			}

			private void SkipSpaces()
			{
				while (this._pos < this._text.Length && char.IsWhiteSpace(this._text[this._pos]))
				{
					this._pos++;
				}
			}

			/// <summary>
			/// Every token test skips leading spaces first, so whitespace is allowed between any
			/// two tokens.
			/// </summary>
			private bool Accept(char c)
			{
				this.SkipSpaces();
				if (this._pos < this._text.Length && this._text[this._pos] == c)
				{
					this._pos++;
					return true;
				}
				return false;
			}

			private void Expect(char c)
			{
				if (!this.Accept(c))
				{
					throw this.Error("expected '" + c + "'");
				}
			}

			private FormatException Error(string message)
			{
				// Example: "2 +" fails at position 3 with expected a number, name or '('.
				return new FormatException("Formula \"" + this._text + "\" at " + this._pos + ": " + message);
			}
		}
	}
}
