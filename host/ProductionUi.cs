using UI.DataBindings;
using UnityEngine;

namespace BelnoTor.Host
{
	/// <summary>
	/// The production objects of the game scene: the query tool's window, a building panel with the
	/// storage and pollution cleaning modules, and the research tab, each closed until the player
	/// opens it. They stand under one object, "ProductionUi".
	/// </summary>
	public static class ProductionUi
	{
		public static void Build()
		{
			Transform root = new GameObject("ProductionUi").transform;
			var queryTool = new GameObject("QueryToolUI");
			queryTool.SetActive(false);
			queryTool.transform.SetParent(root, false);
			QueryToolUI ui = queryTool.AddComponent<QueryToolUI>();
			queryTool.AddComponent<QueryTool>().toggleButton = Resources.Load<InputButton>("Production/QueryKey");
			ui.window = new GameObject("Window");
			ui.window.transform.SetParent(queryTool.transform, false);
			ui.window.SetActive(false);
			ui.listLeaf = ui.window.AddComponent<DataBindingListLeaf>();
			ui.listLeaf.source = ui;
			ui.listLeaf.path = nameof(QueryToolUI.parameters);
			var parameter = new GameObject("Parameter");
			parameter.SetActive(false);
			parameter.transform.SetParent(queryTool.transform, false);
			ui.listLeaf.elementPrefab = parameter.AddComponent<DataBindingListElement>();
			queryTool.SetActive(true);

			var panel = new GameObject("BuildingPanel", typeof(BuildingPanelViewModel));
			panel.SetActive(false);
			panel.transform.SetParent(root, false);
			new GameObject("Storage", typeof(ProductStorageUIView)).transform.SetParent(panel.transform, false);
			new GameObject("Pollution", typeof(PollutionUIView)).transform.SetParent(panel.transform, false);

			var research = new GameObject("ResearchPanel");
			research.SetActive(false);
			research.transform.SetParent(root, false);
			research.AddComponent<ResearchPanelViewModel>();
		}
	}
}
