// Stand-in for Unity.Entities: src/ only imports the namespace; this holds its entity handle.
using System;

namespace Unity.Entities
{
	public struct Entity : IEquatable<Entity>
	{
		public int Index;
		public int Version;

		public bool Equals(Entity other) => Index == other.Index && Version == other.Version;
		public override bool Equals(object obj) => obj is Entity e && Equals(e);
		public override int GetHashCode() => Index * 397 ^ Version;
	}
}
