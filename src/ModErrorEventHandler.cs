using System;

namespace BelnoTor
{
	/// <summary>
	/// A mod failed to load; mod is null when its description could not be read.
	/// </summary>
	public delegate void ModErrorEventHandler(ModInstance mod, string path, Exception e);
}
