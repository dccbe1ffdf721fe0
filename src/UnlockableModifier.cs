using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A choice among modifier values of which the first unlockedCount can be picked.
	/// </summary>
	public class UnlockableModifier : MonoBehaviour
	{
		public List<float> modifierValues = new List<float>();

		public int unlockedCount = 1;

		private int _modifierValueIndex;

		public int modifierValueIndex => _modifierValueIndex;

		public bool IsUnlocked(int index)
		{
			return index >= 0 && index < modifierValues.Count && index < unlockedCount;
		}

		/// <summary>
		/// Selects the value at index; a locked index is ignored.
		/// </summary>
		public void SetIndex(int index)
		{
			if (IsUnlocked(index))
			{
				_modifierValueIndex = index;
			}
		}
	}
}
