// Stand-in for UnityEngine.CanvasGroup: alpha and interaction switches for a UI subtree, held and given back.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		private float m_Alpha = 1f;

		public float alpha
		{
			get => m_Alpha;
			set => m_Alpha = Mathf.Clamp01(value);
		}

		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}
