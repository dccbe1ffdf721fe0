using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// Base of the content models of components of type T.
	/// </summary>
	public abstract class ContentCreationComponentModel<T> : IContentCreationComponentModel where T : Component
	{
		public void LoadData(Component component)
		{
			_LoadData((T) component);
		}

		protected abstract void _LoadData(T component);
	}
}
