/*
 * Seed option whose default value is a string of 20 random decimal digits. Because 20 digits
 * exceed int range, ScenarioOptionsUI uses the string's hash for such a seed.
 */
using UnityEngine;

using System.Text;


namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Seed")]
	public class ScenarioOptionSeed : NewGameOptionGeneric<string>
	{
		public int maxSeedLength;

		public override string GetDefaultValue()
		{
			System.Random r = new System.Random();
			var sb = new StringBuilder();

			for (var i = 0; i < 20; i++)
			{
				sb.Append(r.Next(10).ToString());
			}

			return sb.ToString();
		}
	}
}
