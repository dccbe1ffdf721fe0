// Stand-in for Unity.Mathematics: src/ only imports the namespace; this holds its constant for pi.
namespace Unity.Mathematics
{
	public static class math
	{
		public const float PI = 3.14159274f;
	}
}
