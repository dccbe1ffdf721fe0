/*
 * Enumerates four movement modes: immediate, animated, linear and prefer-instant.
 */
namespace BelnoTor
{
	public enum LookAtMovementType
	{
		IMMEDIATE,
		ANIMATED,
		LINEAR,
		PREFER_INSTANT
	}
}
