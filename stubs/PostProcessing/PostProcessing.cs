// Stand-in for the post-processing package (UnityEngine.Rendering.PostProcessing): volumes hold their profile and weight.

namespace UnityEngine.Rendering.PostProcessing
{
	public sealed class PostProcessProfile : ScriptableObject
	{
	}

	/// <summary>A volume blends its profile in by weight; nothing is rendered here.</summary>
	public sealed class PostProcessVolume : MonoBehaviour
	{
		public PostProcessProfile sharedProfile;
		public float weight = 1f;
	}
}
