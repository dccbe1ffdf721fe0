/*
 * A data asset for one terraforming menu action: either placing a given resource node or switching
 * the terraforming tool to a given mode, as chosen by type. The name field hides the base object
 * name with its own serialized value.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Terraforming Construction Bar Action", menuName = "Rise of Industry/UI/Construction Bar/Terraforming Action")]
	public class TerraformingAction : ScriptableObject
	{
		public enum Type
		{
			ENABLE_RESOURCE_CREATION,
			ENABLE_TERRAFORMING_MODE
		}

		public new string name;

		public string description;

		public ThemedSprite icon;

		public int uiOrder;

		public Type type;

		[GameDataObjectProperty(typeof(ResourceNode))]
		public ResourceNode node;

		public TerraformingMode mode;

		public bool scenarioEditingOnly;
	}
}
