/*
 * Builds a selectable list from the "productCategories" assets and keeps currentProducts filled
 * with the products of the one selected category. Awake wraps each category asset and selects the
 * first one. SelectCategory clears every flag before setting the chosen one, so exactly one
 * category is marked.
 */
using System;
using System.Linq;
using Campaign;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
    public class ProductListView : MonoBehaviour
    {
        [Serializable]
        public class Category
        {
            public DataCategory dataCategory;

            public bool isSelected;
        }

        [Header("UI Bindings")]
        public Category[] categories;

        public ProductDefinition[] currentProducts;

        public void Awake()
        {
            categories = (from c in GameData.instance.GetAssets<DataCategory>("productCategories")
                select new Category
                {
                    dataCategory = c,
                    isSelected = false
                }).ToArray();
            // Requires at least one category asset; with none, categories[0] throws.
            SelectCategory(categories[0]);
        }

        public void SelectCategory(Category cat)
        {
            foreach (Category category in categories)
            {
                category.isSelected = false;
            }
            cat.isSelected = true;
            // Replaces the product array on every selection rather than adding to it.
            currentProducts = GameData.instance.GetAssets<ProductDefinition>(cat.dataCategory).ToArray();
        }
    }
}
