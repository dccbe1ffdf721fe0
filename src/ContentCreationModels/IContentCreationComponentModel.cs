using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// A content model that sets up a component added to an entity.
	/// </summary>
	public interface IContentCreationComponentModel
	{
		void LoadData(Component component);
	}
}
