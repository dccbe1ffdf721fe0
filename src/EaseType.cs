namespace BelnoTor
{
	/// <summary>
	/// The shape of a tween over time; see EasingHelper.
	/// </summary>
	public enum EaseType
	{
		Linear,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InSine,
		OutSine,
		InOutSine
	}
}
