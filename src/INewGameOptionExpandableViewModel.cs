using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The view that edits an expandable option's value through a value repository.
	/// </summary>
	public interface INewGameOptionExpandableViewModel
	{
		GameObject gameObject { get; }

		void Initialize(string optionId, IOptionUIValueRepository valueRepository);
	}
}
