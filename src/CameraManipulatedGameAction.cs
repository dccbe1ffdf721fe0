namespace BelnoTor
{
	/// <summary>
	/// The game action of moving the camera, with the keyboard or the mouse.
	/// </summary>
	public class CameraManipulatedGameAction
	{
		public readonly CameraManipulationType manipulation;

		public readonly bool keyboard;

		public CameraManipulatedGameAction(CameraManipulationType manipulation, bool keyboard)
		{
			this.manipulation = manipulation;
			this.keyboard = keyboard;
		}
	}
}
