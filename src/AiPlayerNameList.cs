/*
 * An asset holding AI first names and suffixes. For display ordering, lists whose defaultModule is
 * the current module come first, and the rest are ordered by uiOrder.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/AI/AI Player Name List")]
	public class AiPlayerNameList : ScriptableObject, IComparable<AiPlayerNameList>, IComparable
	{
		public string displayName;
		public int uiOrder;
		public GameModule defaultModule;
		[NonLocalizedField] public List<string> names;
		[NonLocalizedField] public List<string> suffixes;

		public int CompareTo(AiPlayerNameList other)
		{
			if (defaultModule != other.defaultModule)
			{
				if (defaultModule == CachedManagerBehaviour<GameModuleRepository>.instance.currentModule)
				{
					return -1;
				}

				if (other.defaultModule == CachedManagerBehaviour<GameModuleRepository>.instance.currentModule)
				{
					return 1;
				}
			}

			// Example: two lists that are both in the current module, or both outside it, with
			// uiOrder 2 and 5 compare as -1.
			return uiOrder.CompareTo(other.uiOrder);
		}

		public int CompareTo(object obj)
		{
			if (obj is AiPlayerNameList list)
			{
				return CompareTo(list);
			}

			// Objects that are not name lists sort after lists.
			return 1;
		}

		public void LoadNames([NotNull] List<string> names, [NotNull] List<string> suffixes)
		{
			// The names are appended rather than replacing the contents, so callers should pass
			// empty lists.
			names.AddRange(this.names);
			suffixes.AddRange(this.suffixes);
		}
	}
}
