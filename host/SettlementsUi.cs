using UnityEngine;

namespace BelnoTor.Host
{
	/// <summary>
	/// The town centre's panel, as the engine's project holds it: a building panel prefab that the
	/// town hall opens, with its contracts module and its settlement module. Registered before the
	/// base module's data loads, which refers to them.
	/// </summary>
	public static class SettlementsUi
	{
		public static void Register()
		{
			GameObject panel = EngineLoop.CreatePrefab("TownCenterPanel");
			Resources.Register("Settlements/TownCenterPanel", panel.AddComponent<ContextBasedUI>());
			panel.AddComponent<BuildingPanelViewModel>();
			RegisterModule<SettlementContractsUIView>("ContractsModule");
			RegisterModule<SettlementUiViewModel>("SettlementModule");
		}

		private static void RegisterModule<T>(string name) where T : Component
		{
			GameObject module = EngineLoop.CreatePrefab(name);
			Resources.Register("Settlements/" + name, module.AddComponent<BuildingPanelModule>());
			module.AddComponent<T>();
		}
	}
}
