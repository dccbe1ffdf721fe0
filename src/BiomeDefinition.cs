/*
 * An empty serializable class with no fields or behavior.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
	[Serializable]
	public class BiomeDefinition
	{}
}
