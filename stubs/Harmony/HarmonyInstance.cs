// Stands in for Harmony 1.x's HarmonyInstance; the patching itself is done by Lib.Harmony 2.
using Patcher = HarmonyLib.Harmony;

namespace Harmony
{
	/// <summary>A set of runtime patches under one id, made with the 1.x call HarmonyInstance.Create(id).</summary>
	public class HarmonyInstance
	{
		private readonly Patcher patcher;

		private HarmonyInstance(string id)
		{
			patcher = new Patcher(id);
		}

		public static HarmonyInstance Create(string id)
		{
			return new HarmonyInstance(id);
		}
	}
}
