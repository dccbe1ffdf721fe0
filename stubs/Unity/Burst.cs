// Stand-in for Unity.Burst: the compile attribute; jobs run as ordinary managed code.
using System;

namespace Unity.Burst
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
	public sealed class BurstCompileAttribute : Attribute
	{
	}
}
