/*
 * Completes on the frame the configured input button goes down, and asks to be polled every frame
 * so a one-frame press is not missed.
 */
using UnityEngine;

namespace BelnoTor
{
	[TutorialObjectiveName("Press Button")]
	public class PressButtonTutorialObjective : TutorialObjective
	{
		[GameDataObjectProperty(typeof(InputButton))]
		public InputButton button;

		public override bool pollingEnabled => true;
		public override bool pollEveryFrame => true;

		public override bool PollObjectiveCompleted()
		{
			return InputManager.GetButtonDown(button);
		}
	}
}
