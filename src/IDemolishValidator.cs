/*
 * Declares one parameterless Validate check that returns a bool.
 */
namespace BelnoTor
{
	public interface IDemolishValidator
	{
		bool Validate();
	}
}
