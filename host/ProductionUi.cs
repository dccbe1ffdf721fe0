using UI.DataBindings;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelnoTor.Host
{
	/// <summary>
	/// The production objects of the game scene: the query tool's window, closed until the player
	/// opens it, under one object, "ProductionUi". A click on a production building opens its
	/// own panel, data/Production/BuildingPanel, with the storage and pollution cleaning modules.
	/// </summary>
	public static class ProductionUi
	{
		public static void Build()
		{
			Transform root = new GameObject("ProductionUi").transform;
			// The main camera lets a click on a building reach its OpenContextBasedUIOnClick.
			Camera.main.gameObject.AddComponent<PhysicsRaycaster>();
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
		}
	}
}
