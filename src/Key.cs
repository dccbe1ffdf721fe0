using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One key an input button is bound to.
	/// </summary>
	[Serializable]
	public struct Key
	{
		public KeyCode keyCode;

		public override string ToString()
		{
			return keyCode.ToString();
		}
	}
}
