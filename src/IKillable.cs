/*
 * Declares a single Kill method with no arguments or result.
 */
namespace BelnoTor
{
	public interface IKillable
	{
		void Kill();
	}
}
