using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	/// <summary>
	/// Expands or collapses one dispatch group of the warehouse panel when clicked.
	/// </summary>
	public class DispatchCategoryExpandButton : MonoBehaviour
	{
		public DispatchCategoryType categoryType;

		public Button buttonComponent;

		private DispatchCategoriesExpandButtonsContainer _container;

		private void Awake()
		{
			_container = GetComponentInParent<DispatchCategoriesExpandButtonsContainer>();
			if (_container)
			{
				_container.RegisterButton(this);
				buttonComponent.onClick.AddListener(() => _container.OnButtonClick(this));
			}
		}
	}
}
