/*
 * An asset holding an editable array of player colors.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/PlayerColors")]
	public class PlayerColors : ScriptableObject
	{
		public Color[] colors;
	}
}
