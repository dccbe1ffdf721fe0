/*
 * Categories form a tree through parent links. IsInCategory walks up from a category to test
 * membership, IsInAnyCategory repeats that test over a collection, and TopLevelCategory recurses
 * to the root. A category reports no category of its own.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[System.Serializable]
	[CreateAssetMenu(menuName = "Rise of Industry/Category/Data Category")]
	public class DataCategory : ScriptableObject, IGameDataObject
	{
		[Header("Category information")]
		public DataCategory parentCategory = null;

		public string categoryName;

		public ThemedSVGAsset svgIcon = null;

		public int uiOrder = 0;

		[UsedImplicitly]
		public bool visibleInProductionPanel;

		[Header("GameData identification")]
		[NonLocalizedField]
		public string categoryGroupName;

		public string groupName => categoryGroupName;

		public DataCategory category => null;

		/// <summary>
		/// True for the category itself or any ancestor. For example, with A as the parent of B,
		/// B.IsInCategory(A) is true and A.IsInCategory(B) is false.
		/// </summary>
		public bool IsInCategory(DataCategory category)
		{
			if (this == category)
			{
				return true;
			}

			DataCategory current = parentCategory;

			while (current)
			{
				if (current == category)
				{
					return true;
				}

				current = current.parentCategory;
			}

			return false;
		}

		public bool IsInAnyCategory<T>(IEnumerable<T> categories) where T : DataCategory
		{
			foreach (T category in categories)
			{
				if (IsInCategory(category))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the root of the parent chain, or this category when it has no parent.
		/// </summary>
		public DataCategory TopLevelCategory()
		{
			return parentCategory?.TopLevelCategory() ?? this;
		}
	}
}
