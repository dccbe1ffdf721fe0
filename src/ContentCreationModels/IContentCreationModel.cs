using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// A content model read from a mod's content file: it creates its entities, then, once every
	/// entity of the mod exists, fills them in.
	/// </summary>
	public interface IContentCreationModel
	{
		/// <summary>
		/// Creates the entities and adds them to constructedObjects.
		/// </summary>
		void Construct(List<UnityEngine.Object> constructedObjects);

		void LoadData();

		/// <summary>
		/// Adds the components listed in the content file to the entity.
		/// </summary>
		void LoadComponents(JArray components);

		void Validate();
	}
}
