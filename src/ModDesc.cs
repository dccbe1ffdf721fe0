using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A mod's description, read from the desc.json in its folder. Dependencies name other mods.
	/// </summary>
	[Serializable]
	public class ModDesc
	{
		public string name;
		public string description;
		public string versionString;
		public List<string> dependencies = new List<string>();
	}
}
